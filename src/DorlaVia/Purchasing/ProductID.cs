using System;

namespace DorlaVia.Purchasing
{
    /// <summary>
    /// A store product's ID as the inspector holds it.
    /// </summary>
    [Serializable]
    public struct ProductID
    {
        public string ID;
    }
}
