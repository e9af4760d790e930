/*
 * Runs a shop screen for customizing a model: the player picks a part category (horns, face or
 * colors), steps through the item IDs held by the model switcher, and sees a price and buy-button
 * state for the current item. Successful PlayFab callbacks refresh ownership status, and inventory
 * results load the player's saved model and run a one-time navigation setup. A purchase goes
 * through a confirmation dialog, then a purchase call on player data, after which the UI shows the
 * item as bought and the configuration is saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizableObjectsController : MonoBehaviour
{
    public ModelSwitcher modelSwitcher;

    public GameObject ButtonPrefab;
    public Toggle hornsToggle;
    public Toggle facesToggle;
    public Toggle colorsToggle;

    public CustomizableObjectBuyButton buyButton;

    public TMPro.TMP_Text priceText;

    /// <summary>
    /// Fetched from the same GameObject in Start and read every frame in Update, so that component
    /// must be present.
    /// </summary>
    private HidingElementsController hidingElementsController;

    /// <summary>
    /// Set only by InitializeNavigationButtons, so repeated inventory callbacks do not repeat the
    /// setup.
    /// </summary>
    public bool IsInitialized
    {
        get;
        private set;
    }

    public enum PartType
    {
        Horns, Face, Colors
    }
    public PartType partType;

    void Start()
    {
        hidingElementsController = GetComponent<HidingElementsController>();
    }
    void Update()
    {
        // Runs on every frame the ratio is zero or below, not once per transition.
        if (hidingElementsController.visibilityRatio <= 0f)
        {
            modelSwitcher.ApplyLastAvailableModelConfiguration();
        }
    }
    void OnEnable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
    }
    void OnDisable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
    }

    void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle displayStyle)
    {
        // Ownership status is refreshed after a user-data fetch whose details are "readonly", or
        // after any purchase.
        if ((method == PlayFabAPIMethods.GetUserData && details == "readonly") || method == PlayFabAPIMethods.PurchaseItem)
        {
            modelSwitcher.SetObjectsStatus();
        }
        if (method == PlayFabAPIMethods.GetUserInventory)
        {
            modelSwitcher.SetModelFromPlayerData();
            // Every inventory result reapplies the player's model, but only the first one
            // initializes navigation.
            if (!IsInitialized)
            {
                InitializeNavigationButtons();
            }
        }
    }

    public void ChangeCurrentPartTypeToHorns()
    {
        // Each category switch applies the last available configuration before the price and buy
        // button are shown for the new category.
        modelSwitcher.ApplyLastAvailableModelConfiguration();

        partType = CustomizableObjectsController.PartType.Horns;
        SetupDisplays(modelSwitcher.currentHornsId);
    }
    public void ChangeCurrentPartTypeToFace()
    {
        modelSwitcher.ApplyLastAvailableModelConfiguration();

        partType = CustomizableObjectsController.PartType.Face;
        SetupDisplays(modelSwitcher.currentFaceId);
    }
    public void ChangeCurrentPartTypeToColors()
    {
        modelSwitcher.ApplyLastAvailableModelConfiguration();

        partType = CustomizableObjectsController.PartType.Colors;
        SetupDisplays(modelSwitcher.currentMaterialSetId);
    }

    /// <summary>
    /// The first switch steps the active category's ID through CrementID, and the second switch
    /// refreshes the price and buy button for that same category.
    /// </summary>
    public void CrementCurrentItemId(bool increment)
    {
        switch (partType)
        {
            case CustomizableObjectsController.PartType.Horns:
                modelSwitcher.currentHornsId.CrementID(increment);
                break;
            case CustomizableObjectsController.PartType.Face:
                modelSwitcher.currentFaceId.CrementID(increment);
                break;
            case CustomizableObjectsController.PartType.Colors:
                modelSwitcher.currentMaterialSetId.CrementID(increment);
                break;
        }

        switch (partType)
        {
            case CustomizableObjectsController.PartType.Horns:
                SetupDisplays(modelSwitcher.currentHornsId);
                break;
            case CustomizableObjectsController.PartType.Face:
                SetupDisplays(modelSwitcher.currentFaceId);
                break;
            case CustomizableObjectsController.PartType.Colors:
                SetupDisplays(modelSwitcher.currentMaterialSetId);
                break;
        }
    }

    void SetupDisplays<T>(DataManager<T> dataManager)
    {
        SetPriceTextValue(dataManager);
        SetBuyButtonStatus(dataManager);
    }

    public void InitializeNavigationButtons()
    {
        // Calling Invoke fires the toggle's listeners with true without setting its isOn value.
        hornsToggle.onValueChanged.Invoke(true);
        IsInitialized = true;
    }

    void SetPriceTextValue<T>(DataManager<T> dataManager)
    {
        int priceValue = PF_GameData.GetPriceOfItem(dataManager.PlayFabTitleDataFieldName, dataManager.Value);
        priceText.text = priceValue.ToString();
    }

    void SetBuyButtonStatus<T>(DataManager<T> dataManager)
    {
        // Ownership is checked first, so an owned item shows as bought whatever its price. Because
        // the affordability test is strictly greater-than, a price of 100 against a "GO" balance
        // of 100 shows as active, while a price of 150 shows as too expensive.
        if (dataManager.IsCurrentIdOwnedByPlayer)
        {
            buyButton.ChangeDisplayToBought();
            // Hides the parent of the price text, so the whole price display disappears for owned
            // items.
            priceText.transform.parent.gameObject.SetActive(false);
        }
        else if (PF_GameData.GetPriceOfItem(dataManager.PlayFabTitleDataFieldName, dataManager.Value) > PF_PlayerData.virtualCurrency["GO"])
        {
            buyButton.ChangeDisplayToTooExpensive();
            priceText.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            buyButton.ChangeDisplayToActive();
            priceText.transform.parent.gameObject.SetActive(true);
        }
    }

    public void PurchaseCustomizableObject()
    {
        switch (partType)
        {
            case CustomizableObjectsController.PartType.Horns:
                PurchaseCustomizableObject(modelSwitcher.currentHornsId);
                break;
            case CustomizableObjectsController.PartType.Face:
                PurchaseCustomizableObject(modelSwitcher.currentFaceId);
                break;
            case CustomizableObjectsController.PartType.Colors:
                PurchaseCustomizableObject(modelSwitcher.currentMaterialSetId);
                break;
        }
    }

    void PurchaseCustomizableObject<T>(DataManager<T> dataManager)
    {
        // The price is looked up again here, not read back from the displayed text.
        var priceValue = PF_GameData.GetPriceOfItem(dataManager.PlayFabTitleDataFieldName, dataManager.Value);

        // Uses the same boundary as the button state: a price equal to the balance is allowed.
        if (priceValue <= PF_PlayerData.virtualCurrency["GO"])
        {
            RequestBuyItem(dataManager, priceValue);
        }
        else
        {
            YouArePoorInfo();
        }
    }
    void RequestBuyItem<T>(DataManager<T> dataManager, int price)
    {
        // The dialog passes its result to the callback, and only a true result leads to a
        // purchase.
        Singleton<DialogCanvasController>.Instance.RequestConfirmationPrompt
        ("Are you sure?",
                   "That will cost you " + price + " Ram Gold.",
                   (bool arg) =>
        {
            OnConfirmedPurchase(dataManager, arg);
        },
                   true);
    }
    void YouArePoorInfo()
    {
        Singleton<DialogCanvasController>.Instance.RequestErrorPrompt(
                string.Empty,
                "You don't have enough Ram Gold. Go earn some.",
               true, null);
    }

    void OnConfirmedPurchase<T>(DataManager<T> dataManager, bool confirmed)
    {
        if (confirmed == true)
        {
            // The UI is switched to bought and the configuration is saved right after this call,
            // without waiting for the PurchaseItem callback that later refreshes ownership status
            // through HandleCallbackSuccess.
            PF_PlayerData.PurchaseCustomizableObject(dataManager.PlayFabTitleDataFieldName, dataManager.Value);
            priceText.transform.parent.gameObject.SetActive(false);
            buyButton.ChangeDisplayToBought();
            modelSwitcher.SaveCurrentModelConfiguration();
        }
    }
}
