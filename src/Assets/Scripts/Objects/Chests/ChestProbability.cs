/*
 * Serializable entry pairing a chest's primary and secondary IDs with a weight.
 */
namespace Assets.Scripts.Objects.Chests
{
    [System.Serializable]
    public class ChestProbability
    {
        public float Weight;
        public ChestID ChestID;
        public ChestSecondaryID ChestSecondaryID;
    }
}
