using System.Collections;
using BrataRen.Framework.SceneAttach;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController
{
    /// <summary>
    /// Coroutine controller running its coroutines on the scene attachment.
    /// </summary>
    public class CoroutineContollerImpl : ICoroutineController
    {
        public Coroutine StartCoroutine(IEnumerator i_routine)
        {
            return SceneAttachment.AttachCoroutine(i_routine);
        }
    }
}
