using BrataRen.MergeDragons.Components;
using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
	public class PopupManager : Singleton<PopupManager>
    {
        private static readonly LinkedList<ModalDialogDefinition> ModalDialogs = new LinkedList<ModalDialogDefinition>();
        static Component_NGUI_UITransition _transition;
        private static ModalDialogDefinition _currentDefinition;
        private static GameObject _screenBackdrop;

        private static Dictionary<string, GameObject> CACHE = new Dictionary<string, GameObject>();

        public static void SceneExitCleanup()
        {
            ModalDialogs.Clear();

            if (_screenBackdrop != null)
            {
                _screenBackdrop.SetActive(false);
            }

            if (_transition != null)
            {
                NGUITools.Destroy(_transition.transform);
                _transition = null;
            }

            ModalDialogCounter.Clear();
            CACHE.Clear();
		}

		public static void Show(string prefabName, PopupAdditionMode mode = PopupAdditionMode.STACK)
        {
            Show(ModalDialogDefinition.Create(prefabName), mode);
        }

		public static void Show(ModalDialogDefinition modalDef, PopupAdditionMode mode = PopupAdditionMode.STACK)
        {
	        switch(mode)
	        {
		        case PopupAdditionMode.ENQUEUE:
			        ModalDialogs.AddLast(modalDef);
                    break;

                case PopupAdditionMode.STACK:
					if (_transition != null)
					{

						if (_transition.IsShowing)
						{
							_transition.Hide();
						}
						else if (_currentDefinition != null && ModalDialogs.Contains(_currentDefinition))
						{
							ModalDialogs.Remove(_currentDefinition);
						}
					}
                    ModalDialogs.AddFirst(modalDef);
                    break;

                case PopupAdditionMode.REPLACE:
			        ModalDialogs.Remove(_currentDefinition);
                    ModalDialogs.AddFirst(modalDef);
		        	if (_transition != null)
					{
						_transition.Hide();
					}
                    break;
	        }
        }

        public void Update()
        {
	        if (!Singleton<UIPanelManager>.Exists || Singleton<UIPanelManager>.Instance.ModalPanel == null)
	        {
		        return; // nothing to show the transition on	
	        }

	        if (_transition != null)
	        {
		        if (_transition.IsShowing)
		        {
			        if (_transition.gameObject.activeSelf)
			        {
				        return;
                    }
		        }

		        if (_currentDefinition.Persist)
		        {
			        CACHE[_currentDefinition.PrefabName] = _transition.gameObject;
		        }
		        else
		        {
			        NGUITools.Destroy(_transition.transform);
		        }

                _screenBackdrop.SetActive(false);
                _transition = null;

				// Ensure that if the current def is the top of the def queue that it gets removed.
		        if (ModalDialogs.Count > 0 && _currentDefinition == ModalDialogs.First.Value)
                {
			        ModalDialogs.Remove(_currentDefinition);
		        }
	        }

	        if (ModalDialogs.Count == 0)
	        {
		        return; // nothing to show	
	        }

	        var top = ModalDialogs.First.Value;

	        var popup = GetPopupObject(top.PrefabName);

	        if (popup == null)
	        {
		        GuiManager.ErrorMessage("Failed to add popup for definition:\n" + JsonUtility.ToJson(top));
		        ModalDialogs.RemoveFirst();
		        return;
	        }
	        _currentDefinition = top;

	        if (top.CloseWithExternalTap)
	        {
				popup.GetComponentOrAdd<Component_NGUI_CloseWithExternalTap>();
			}
	        else
	        {
				popup.RemoveComponentsIfExists<Component_NGUI_CloseWithExternalTap>();
	        }

            popup.GetComponent<IModalDialog>()?.InitFromDefinition(top);

            _transition = popup.GetComponentOrAdd<Component_NGUI_UITransition>();
	        if (!_transition.IsShowing)
	        {
		        _transition.Show();
	        }

	        if (_screenBackdrop == null)
	        {
				_screenBackdrop = NGUITools.AddChild(Singleton<UIPanelManager>.Instance.ModalPanel.gameObject, PrefabDB.GetPrefab("ScreenBackdrop"));
	        }
	        _screenBackdrop.SetActive(top.ObscureScreen);

            popup.GetComponentOrAdd<ModalDialogCounter>();

            popup.GetComponentOrAdd<Component_NGUI_CloseWithBackButton>();

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
        }
        
        private static GameObject GetPopupObject(string prefabName)
        {
	        GameObject popup;
	        if (CACHE.TryGetValue(prefabName, out popup))
	        {
		        if (popup == null)
		        {
			        CACHE.Remove(prefabName);
		        }
		        else
		        {
			        CACHE[prefabName].SetActive(true);
			        return CACHE[prefabName];
		        }
	        }

	        GameObject prefab = PrefabDB.GetPrefab(prefabName);
	        return prefab == null ? null : NGUITools.AddChild(Singleton<UIPanelManager>.Instance.ModalPanel.gameObject, prefab);
	    }

	    public static void RemoveFromQueue(string prefabName)
	    {
		    while (ModalDialogs.Any(e => e.PrefabName == prefabName))
		    {
			    RemoveFromQueue(ModalDialogs.First(e => e.PrefabName == prefabName));
		    }
	    }

	    public static void RemoveFromQueue(ModalDialogDefinition def)
	    {
		    ModalDialogs.Remove(def);
	    }
	}
}
