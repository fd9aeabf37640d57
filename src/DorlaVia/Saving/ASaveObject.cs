/*
 * Save-object base whose Save raises whatever handlers are attached through OnSaveEvent. Save
 * returns false when no handler is attached.
 */
using UnityEngine;
using System.Security.Cryptography;

namespace DorlaVia.Saving
{
    public abstract class ASaveObject : ISaveObject, ISavableObject
    {
        private event System.Action SaveEvent;
        /// <summary>
        /// The setter assigns the delegate, replacing every previous handler rather than adding
        /// one.
        /// </summary>
        public System.Action OnSaveEvent
        {
            get
            {
                return SaveEvent;
            }
            set
            {
                SaveEvent = value;
            }
        }

        public bool Save()
        {
            if (SaveEvent != null)
            {
                SaveEvent();
                return true;
            }
            return false;
        }

        protected internal virtual void OnInitialized()
        {

        }

        public abstract void WriteDefaults();
    }
}
