/*
 * Asset for one chest type that extends MultiReward with primary and secondary IDs, unlock time in
 * seconds, closed and open icons, colors, and a localized name term.
 */
using Assets.Scripts.Data.ConditionalReward;
using UnityEngine;


namespace Assets.Scripts.Objects.Chests
{
    [CreateAssetMenu(fileName = "MultiCurrency", menuName = "DorlaVia/Currency/Chest")]
    public class Chest : MultiReward
    {
        
        public ChestID ChestID;

        public ChestSecondaryID SecondaryID;
        
        public int UnlockSeconds = 10;

        public Sprite ChestClosedIcon;

        public Sprite ChestOpenedIcon;

        public Color BackgroundColor = Color.white;

        public Color RibbonColor = Color.white;
        
        public DorlaVia.I2Utils.I2ColoredTermSelector NameTerm;

    }
}
