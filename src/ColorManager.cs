/*
 * Keeps static color tables built from the server color list whenever a general title data request
 * succeeds. Each entry whose hex parses becomes a name-to-color entry, a list entry and a named
 * entry. The named list is then ordered by hue, saturation and value, and listeners on
 * onColorsUpdated are told.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using UnityEngine;
using UnityEngine.Events;
public class ColorManager : MonoBehaviour
{
	public struct StoredColor
	{
		public string name;
		public Color color;

		public StoredColor(string _name, Color _color)
		{
			name = _name;
			color = _color;
		}
	}

	public static Dictionary<string, Color> indexedColors { get; private set; }
	public static List<Color> sortedColors { get; private set; }
	public static List<StoredColor> storedColors;
	
	public static UnityEvent onColorsUpdated = new UnityEvent();

	private void Start()
    {
		PF_Bridge.OnPlayfabCallbackSuccess += HandleTitleDataUpdate;
    }

	private void OnDestroy()
	{
		// The event is static, so a manager gone with its scene leaves it.
		PF_Bridge.OnPlayfabCallbackSuccess -= HandleTitleDataUpdate;
	}

	private void HandleTitleDataUpdate(string details, PlayFabAPIMethods method, MessageDisplayStyle displayStyle)
    {
        if (method == PlayFabAPIMethods.GetTitleData_General)
        {
			LoadColors();
        }
    }

    private void LoadColors()
	{
		storedColors = new List<StoredColor>();

		indexedColors = new Dictionary<string, Color>();
		sortedColors = new List<Color>();
		var serverColors = PF_GameData.serverColors;
		{
			// Entries whose hex does not parse are skipped. A repeated name makes Dictionary.Add
			// throw, which stops the load before the sort and the event.
			foreach (var color in serverColors)
			{
				Color newColor;
				var isParsed = ColorUtility.TryParseHtmlString(color.hex, out newColor);
				if (isParsed)
				{
					indexedColors.Add(color.name, newColor);
					sortedColors.Add(newColor);
					storedColors.Add(new StoredColor(color.name, newColor));
				}
			}
		}

		// Only storedColors is sorted; sortedColors keeps the server order.
		storedColors.Sort((c1, c2) => SortColorsByHSV(c1.color, c2.color));

		onColorsUpdated.Invoke();
	}

	private int SortColorsByHSV(Color c1, Color c2)
	{
		float c1_h, c1_s, c1_v;
		float c2_h, c2_s, c2_v;
		
		Color.RGBToHSV(c1, out c1_h, out c1_s, out c1_v);
		Color.RGBToHSV(c2, out c2_h, out c2_s, out c2_v);

		// For example, two colors with equal hue and saturation are ordered by value, darker
		// first.
		if (c1_h != c2_h)
		{
			return c1_h.CompareTo(c2_h);
		}
		else if (c1_s != c2_s)
		{
			return c1_s.CompareTo(c2_s);
		}
		else
		{
			return c1_v.CompareTo(c2_v);
		}
	}
}
