using Assets.Scripts.Core.Dough;
using TMPro;
using UnityEngine;

public class PriceDisplay : MonoBehaviour
{
	public PriceNames PriceName;

	public TextMeshProUGUI PriceDisplayText;

	// Use this for initialization
	void Awake()
	{
	    if (PriceDisplayText == null)
	        return;
		// The price text is set once in Awake; later changes to PriceName are not reflected.
		PriceDisplayText.text = Currency.GetPrice(PriceName).Value.ToString();
	}

	// Update is called once per frame
	void Update () 
	{

	}
}
