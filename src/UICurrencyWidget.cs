/*
 * Shows a currency amount with comma-grouped digits, followed by a TextMeshPro sprite tag for the
 * currency type. Init must find the Text child before Reflesh writes to it.
 */
using UnityEngine;
using UnityEngine.UI;
using Base;
using TMPro;

public class UICurrencyWidget
{
    private TextMeshProUGUI _txCurrency = null;

    #region Public
    public void Init(Transform root)
    {
        Transform text = root.Find("Text");

        if (text != null)
        {
            this._txCurrency = text.GetComponent<TextMeshProUGUI>();
        }
    }
    /// <summary>
    /// For 1234567 the parts are 1, 234 and 567, giving "1,234,567". For 5007 they are 0, 5 and 7,
    /// giving "5,007". 999 is printed as is.
    /// </summary>
    public void Reflesh(int currencyType, int currencyCount)
    {
        // (Integer part)
        // appears when values are x >= 1000000
        float millionsPart = Mathf.Floor(currencyCount / 1000000);

        // appears when values are 1000 <= x < 1000000
        float thousandsPart = Mathf.Floor((currencyCount % 1000000) / 1000);

        // appears when values are x < 1000
        float unitsPart = currencyCount % 1000; // last 3 digits

        string fullValue = string.Empty;
        if (millionsPart >= 1)
        {
            fullValue = string.Format("{0},{1:000},{2:000}", millionsPart, thousandsPart, unitsPart);
        }
        else if (thousandsPart >= 1)
        {
            fullValue = string.Format("{0},{1:000}", thousandsPart, unitsPart);
        }
        else
        {
            fullValue = string.Empty + currencyCount;
        }

        // The currency type number becomes the sprite index in the tag, so the sprite asset's
        // order must match the currency values.
        this._txCurrency.text = fullValue + " <sprite=" + currencyType + ">";
    }
    #endregion
}
