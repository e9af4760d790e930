using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An unowned colour in the colour grid: clicking it offers the colour at its catalog price, behind
/// a confirmation. Once bought, the button becomes an owned colour's button (its child 0, the
/// "for sale" mark, is hidden, and a click tints the menu ram) and this component goes.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public string colorName;

    private Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OfferColor);
    }

    void OnEnable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
    }

    void OnDisable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
    }

    void OfferColor()
    {
        int price = PF_GameData.GetCatalogPrice(colorName);
        if (price < 0)
        {
            return;
        }
        if (price > PF_PlayerData.virtualCurrency["GO"])
        {
            Singleton<DialogCanvasController>.Instance.RequestErrorPrompt(string.Empty, "You don't have enough Ram Gold. Go earn some.");
            return;
        }
        Singleton<DialogCanvasController>.Instance.RequestConfirmationPrompt("Are you sure?", "That will cost you " + price + " Ram Gold.",
            confirmed =>
            {
                if (confirmed)
                {
                    PF_PlayerData.PurchaseItem(colorName);
                }
            }, true);
    }

    void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        if (method == PlayFabAPIMethods.PurchaseItem && details == colorName)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            button.onClick.RemoveListener(OfferColor);
            Image image = GetComponent<Image>();
            MainMenuPlayerController player = GameObject.Find("Player").GetComponent<MainMenuPlayerController>();
            button.onClick.AddListener(() => player.SetColor(image.color));
            Destroy(this);
        }
    }
}
