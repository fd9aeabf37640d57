using UnityEngine;

namespace DorlaVia.Utils
{
    /// <summary>
    /// A MonoBehaviour with one instance: the first one that wakes up, or the first active one found
    /// in the loaded scenes. Instance is null while there is none. The instance is initialized once,
    /// when it wakes up.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            Initialize();
        }

        protected virtual void Initialize()
        {
        }
    }
}
