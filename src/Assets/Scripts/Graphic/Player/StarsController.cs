/*
 * Shows the first N star objects and hides the rest, so N of 0 or less hides them all.
 */
namespace Assets.Scripts.Graphic.Player
{
    using UnityEngine;

    public class StarsController : UnityEngine.MonoBehaviour
    {
    
        public GameObject[] Stars;

    	public void SetVisibleStars(int starsVisible)
    	{
    		for (int i = 0; i < Stars.Length; i++)
	    	{
    			Stars[i].SetActive(i < starsVisible);
    		}
    	}
    }
}
