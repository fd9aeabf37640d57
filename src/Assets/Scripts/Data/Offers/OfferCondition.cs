/*
 * Base asset type for offer rules; each subclass supplies its own CheckCondition test.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
	public abstract class OfferCondition : ScriptableObject
	{
		public abstract bool CheckCondition();
	}
}
