using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController
{
    /// <summary>
    /// Runs coroutines for objects that are not MonoBehaviours.
    /// </summary>
    public interface ICoroutineController
    {
        Coroutine StartCoroutine(IEnumerator i_routine);
    }
}
