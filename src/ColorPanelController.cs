/*
 * Fills a grid with one swatch per stored color the first time a user inventory request succeeds
 * while the panel is enabled. Owned colors become buttons that recolor the player, and other
 * colors get a ShopItem carrying the color name. ColorManager.storedColors must already be loaded,
 * since the loop reads it directly.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;
using PlayFab;

public class ColorPanelController : MonoBehaviour
{
    private enum ColorButtonType
    {
        SHOP_BUTTON,
        GAME_BUTTON
    };

    public GameObject colorDisplayPrefab;
    public GameObject colorDisplayGrid;

    private int activeDisplays;
    private bool isInitialized = false;

    void Start()
    {

    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so an inventory result that arrives while the panel is
        // disabled builds nothing.
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
    }

    private void OnDisable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
    }

    private void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        if (method == PlayFabAPIMethods.GetUserInventory && !isInitialized)
        {
            InitializeDisplays();
        }
    }

    public void InitializeDisplays()
    {
        for (int i = 0; i < ColorManager.storedColors.Count; i++)
        {
            GameObject newCube = Instantiate(colorDisplayPrefab, colorDisplayGrid.transform);
            newCube.GetComponent<Image>().color = ColorManager.storedColors[i].color;

            if (PF_PlayerData.isColorOwnedByPlayer(ColorManager.storedColors[i].name))
            {
                RegisterButton(ColorButtonType.GAME_BUTTON, newCube);
            }
            else
            {
                RegisterButton(ColorButtonType.SHOP_BUTTON, newCube, ColorManager.storedColors[i].name);
            }
        }
        // This guards only the event path; calling InitializeDisplays directly again adds another
        // set of swatches.
        isInitialized = true;
    }

    private void RegisterButton(ColorButtonType buttonType, GameObject display, string colorName = "")
    {
        switch (buttonType)
        {
            case ColorButtonType.GAME_BUTTON:
                // Hides the swatch's first child for owned colors.
                display.transform.GetChild(0).gameObject.SetActive(false);

                // Needs a scene object named Player that has a MainMenuPlayerController.
                MainMenuPlayerController controller = GameObject.Find("Player").GetComponent<MainMenuPlayerController>();

                display.GetComponent<Button>().onClick.AddListener(() => controller.SetColor(display.GetComponent<Image>().color));
                break;
            case ColorButtonType.SHOP_BUTTON:
                // Skips a swatch that already has a ShopItem.
                if (display.GetComponent<ShopItem>() == true)
                {
                    return;
                }
                ShopItem shopItem = display.transform.gameObject.AddComponent<ShopItem>();
                shopItem.colorName = colorName;
                break;

            default:
                break;
        }
    }
}
