/*
 * Converts chest enums to and from strings, writing Undefined as the UNDEF marker. The parse
 * methods use case-sensitive Enum.Parse. They turn null, unknown or out-of-range input into that
 * enum's Undefined value instead of throwing.
 */
using System;
using Assets.Scripts.Playfab.Data;


namespace Assets.Scripts.Objects.Chests
{
    public class ChestIDUtils
    {
        /// <summary>
        /// Unless an enum has a member of this name, parsing the marker back fails and yields
        /// Undefined, so the round trip stays consistent.
        /// </summary>
        public static String Undefined = "UNDEF";
        
        public static string ChestIDToString(ChestID chestID)
        {
            if (chestID == ChestID.Undefined)
            {
                return Undefined;
            }

            return chestID.ToString();
        }

        public static string ChestSecondaryIDToString(ChestSecondaryID chestSecondaryID)
        {
            if (chestSecondaryID == ChestSecondaryID.Undefined)
            {
                return Undefined;
            }

            return chestSecondaryID.ToString();
        }
        
        public static ChestID ChestStringToID(string chest)
        {
            try
            {
                // Enum.Parse also takes comma-separated names and numeric strings, so "42" returns
                // (ChestID)42 with no error. Only null, empty or unknown names, and numbers beyond
                // the underlying type's range, reach the catches.
                return (ChestID) Enum.Parse(typeof(ChestID), chest);
            }
            catch (System.ArgumentNullException)
            {
                return ChestID.Undefined;
            }
            catch (System.ArgumentException)
            {
                return ChestID.Undefined;
            }
            catch (System.OverflowException)
            {
                return ChestID.Undefined;
            }
        }

        public static ChestSecondaryID ChestSecondaryStringToID(string chestSecondary)
        {
            try
            {
                return (ChestSecondaryID) Enum.Parse(typeof(ChestSecondaryID), chestSecondary);
            }
            catch (System.ArgumentNullException)
            {
                return ChestSecondaryID.Undefined;
            }
            catch (System.ArgumentException)
            {
                return ChestSecondaryID.Undefined;
            }
            catch (System.OverflowException)
            {
                return ChestSecondaryID.Undefined;
            }
        }
        
        /// <summary>
        /// Slots follow the same parse pattern, but no matching ToString helper exists here.
        /// </summary>
        public static ChestSlotID ChestSlotStringToID(string chest)
        {
            try
            {
                return (ChestSlotID) Enum.Parse(typeof(ChestSlotID), chest);
            }
            catch (System.ArgumentNullException)
            {
                return ChestSlotID.Undefined;
            }
            catch (System.ArgumentException)
            {
                return ChestSlotID.Undefined;
            }
            catch (System.OverflowException)
            {
                return ChestSlotID.Undefined;
            }
        }

    }
}
