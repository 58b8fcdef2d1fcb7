/*
 * A card whose id and face are set together by ChangeSprite; a click hides its back and reports it
 * to the controller only while the back shows and canReveal is true; Unreveal shows the back.
 */
using UnityEngine;

public class MainCard : MonoBehaviour
{
    [SerializeField] private GameObject cardBack;
    [SerializeField] private MatchController controller;

    private int _id;

    public int id
    {
        get { return _id; }
    }

    public void ChangeSprite(int id, Sprite image)
    {
        _id = id;
        GetComponent<SpriteRenderer>().sprite = image;
    }

    public void OnMouseDown()
    {
        if (cardBack.activeSelf && controller.canReveal)
        {
            cardBack.SetActive(false);
            controller.CardRevealed(this);
        }
    }

    public void Unreveal()
    {
        cardBack.SetActive(true);
    }
}
