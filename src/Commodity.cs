/*
 * A shop item that loads its sprite and shows its price; setting Price updates the label, finding
 * the first child Text if none is assigned.
 */
using VelroVia;
using UnityEngine;
using UnityEngine.UI;

public class Commodity : BaseUIItem
{
    public Text PriceText;
    private int _price;

    public int Price
    {
        get { return _price; }
        set
        {
            if (PriceText == null)
            {
                PriceText = GetComponentInChildren<Text>();
            }
            PriceText.text = value.ToString();
            _price = value;
        }
    }

    public void Init(string atlasName, string spriteName, int price)
    {
        LoadSprite(atlasName, spriteName);
        this.Price = price;
    }
}
