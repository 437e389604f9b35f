using UnityEngine;

namespace Codex
{
    /// <summary>
    /// The one instance of T: the live one in the scene, else a copy of the Resources prefab named
    /// after the type, else a new object with T added.
    /// </summary>
    public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                if (instance == null)
                {
                    var prefab = Resources.Load<GameObject>(typeof(T).Name);
                    var go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(typeof(T).Name);
                    go.name = typeof(T).Name;
                    instance = go.GetComponent<T>();
                    if (instance == null)
                    {
                        instance = go.AddComponent<T>();
                    }
                }
                return instance;
            }
        }
    }
}
