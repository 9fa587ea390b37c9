/*
 * Pools instances of one prefab in a FIFO queue under a container transform. Request hands out the
 * oldest free instance after activating it, and instantiates a new one when the queue is empty.
 * Return reparents an object to the container, deactivates it and queues it for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class ObjectPool
    {
        public readonly Transform container;

        private GameObject prefab;
        private Queue<GameObject> objectsFree;

        public ObjectPool(Transform container, GameObject prefab, int countInit)
        {
            this.prefab = prefab;
            this.container = container;
            objectsFree = new Queue<GameObject>(countInit * 2);
            for (int i = 0; i < countInit; i++)
            {
                Return(UnityEngine.Object.Instantiate(prefab));
            }
        }

        public GameObject Request()
        {
            // An empty pool grows by one instance, which is queued and then taken straight away.
            if (objectsFree.Count == 0)
            {
                Return(UnityEngine.Object.Instantiate(prefab));
            }

            var go = objectsFree.Dequeue();

            go.SetActive(true);
            return go;
        }

        public T Request<T>() where T : MonoBehaviour
        {
            return Request().GetComponent<T>();
        }

        public void Return(GameObject go)
        {
            objectsFree.Enqueue(go);

            go.transform.SetParent(container);

            go.SetActive(false);
        }
    }
}
