/*
 * Switches a buy button between active, bought and too-expensive looks, and turns off clicks for
 * the latter two.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CustomizableObjectBuyButton : MonoBehaviour
{
    private Button button;
    public Sprite boughtImage;
    public Sprite tooExpensiveImage;
    private Sprite activeImage;
    [SerializeField] GameObject PricePanel;
    
    public UnityAction OnClickBuyItem;
    public UnityAction OnItemPurchased;

    void Awake()
    {
        button = GetComponent<Button>();
        // Records the starting sprite so ChangeDisplayToActive can restore it; the display methods
        // need Awake to have run first.
        activeImage = button.image.sprite;
    }

    public void ChangeDisplayToBought()
    {
        button.interactable = false;
        button.image.sprite = boughtImage;
    }

    public void ChangeDisplayToTooExpensive()
    {
        button.interactable = false;
        button.image.sprite = tooExpensiveImage;
    }

    public void ChangeDisplayToActive()
    {
        button.interactable = true;
        button.image.sprite = activeImage;
    }
}
