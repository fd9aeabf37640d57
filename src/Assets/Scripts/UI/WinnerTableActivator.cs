/*
 * Shows one of two result tables, red or blue, and hides the other; unassigned references are
 * skipped.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class WinnerTableActivator: MonoBehaviour
	{
		public GameObject RedTable;
		public GameObject BlueTable;
		
		public void ActivateRedTable()
		{
			if (RedTable) RedTable.SetActive(true);
			if (BlueTable) BlueTable.SetActive(false);
		}
		public void ActivateBlueTable()
		{
			if (RedTable) RedTable.SetActive(false);
			if (BlueTable) BlueTable.SetActive(true);
		}
	}
}
