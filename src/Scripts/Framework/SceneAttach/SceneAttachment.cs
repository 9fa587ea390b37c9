using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour, on a GameObject kept across scenes.
    /// </summary>
    public static class SceneAttachment
    {
        private static Attachment attachment;

        public static Coroutine AttachCoroutine(IEnumerator i_routine)
        {
            return getAttachment().StartCoroutine(i_routine);
        }

        public static void KillCoroutine(Coroutine i_coroutine)
        {
            if (i_coroutine != null && attachment != null)
            {
                attachment.StopCoroutine(i_coroutine);
            }
        }

        private static Attachment getAttachment()
        {
            if (attachment == null)
            {
                GameObject host = new GameObject("SceneAttachment");
                Object.DontDestroyOnLoad(host);
                attachment = host.AddComponent<Attachment>();
            }
            return attachment;
        }

        private class Attachment : MonoBehaviour
        {
        }
    }
}
