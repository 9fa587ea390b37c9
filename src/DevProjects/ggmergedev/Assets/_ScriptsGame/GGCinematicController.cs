/*
 * Runs camera cinematics. It slides black letterbox bars in, pans and zooms the camera to a
 * target, and later slides the bars out and restores the HUD, zoom input and the earlier zoom. The
 * data-driven TryStartCinematic either shows a screen-takeover prefab, closed through OnOKClicked,
 * or resolves a target name, level location or screen position and hands it to the Vector3
 * overload. In that overload _isInCinematicMode refuses overlapping starts. The callback stored at
 * the data-driven start runs once from EndCinematic or OnOKClicked. The size saved by ZoomToSize
 * is what ReturnToInitialZoom tweens back to. All timing runs on LeanTween.
 */
using UnityEngine;
using System;

public class GGCinematicController : MonoBehaviour
{
    public Camera MainCamera;
    public CameraManager CameraManager;
    public UISprite TopBlackBar;
    public UISprite BottomBlackBar;
    public GameObject[] CinematicTargets;
    public GameObject MapUIRoot;
    public GameObject HUD;

    /// <summary>
    /// Set by the Vector3 overload and cleared only when EndCinematic's slide-out finishes. The
    /// screen-takeover path never sets it.
    /// </summary>
    private bool _isInCinematicMode;
    private Action _onCinematicComplete;
    public GameObject ScreenTakeoverUI; 
    /// <summary>
    /// The instantiated takeover prefab, destroyed by OnOKClicked.
    /// </summary>
    private GameObject _screenTakeoverAnimation;

    /// <summary>
    /// The on and off positions differ by 180 units. The bar tweens interpolate between them, 0
    /// meaning off and 1 meaning on.
    /// </summary>
    private Vector3 kTopBarOnPosition  = new Vector3(0.0f, 630.0f, 0.0f);
    private Vector3 kTopBarOffPosition = new Vector3(0.0f, 810.0f, 0.0f);

    private Vector3 kBottomBarOnPosition  = new Vector3(0.0f, -630.0f, 0.0f);
    private Vector3 kBottomBarOffPosition = new Vector3(0.0f, -810.0f, 0.0f);

    /// <summary>
    /// The orthographic size before the last ZoomToSize call. While it is 0, ReturnToInitialZoom
    /// does nothing.
    /// </summary>
    private float _currentZoom;

    # region Public

    public bool IsInCinematic()
    {
        return _isInCinematicMode;
    }

    public bool TryStartCinematic(CinematicsData cinematicsData, Action onCinematicComplete)
    {
        // Always setup the callback
        if (!_isInCinematicMode)
        {
            // Not replaced while a cinematic is running, so a start that will be refused keeps the
            // running cinematic's callback.
            _onCinematicComplete = onCinematicComplete;
        }
        // Both branches below start with the takeover UI hidden and zoom input disabled.
        ScreenTakeoverUI.SetActive(false);
        InputManager.IsZoomDisabled = true;

        Debug.LogFormat("Showing Cinematic with id {0} and screentakeover: {1} ", cinematicsData.ID, cinematicsData.screenTakeoverId);
        
        if (!string.IsNullOrEmpty(cinematicsData.screenTakeoverId))
        {
            if (cinematicsData.screenTakeoverId == "TutorialMerge")
            {
                BrataRen.MergeDragons.GGAnalyticsHelper.SendFirstStepsEvent("Level_Start_1", "first_merge", "1");
            }

            // The takeover branch zooms and shows a Resources prefab one unit along +Z from the
            // camera. It returns true without the letterbox bars and without setting
            // _isInCinematicMode. The player closes it through OnOKClicked.
            ZoomToSize(cinematicsData.Zoom, cinematicsData.TransitionDuration);

            _screenTakeoverAnimation = (GameObject)Instantiate(Resources.Load(cinematicsData.screenTakeoverId));
            _screenTakeoverAnimation.transform.position = MainCamera.transform.position + Vector3.forward;

            this.gameObject.SetActive(true);

            ScreenTakeoverUI.SetActive(true);
            HUD.SetActive(false);
            return true;
        }


        // The slide-out is scheduled only for a positive duration. For example, 2 starts it 2
        // seconds after the camera transition completes. With 0, the cinematic stays up until
        // EndCinematic is called elsewhere.
        Action cinematicComplete = () =>
        {
            if (cinematicsData.CinematicDuration > 0.0f)
            {
                EndCinematic(cinematicsData.CinematicDuration);
            }
        };

        // Check for custom animations
        if (!string.IsNullOrEmpty(cinematicsData.CustomAnimationId))
        {
            // The custom animation starts before the camera move and whether or not the start
            // below succeeds.
            StartCustomAnimation(cinematicsData.CustomAnimationId);
        }

        // Start the cinematic
        if (!string.IsNullOrEmpty(cinematicsData.TargetName))
        {
            // Precedence is TargetName first, then LevelId, then the raw screen position.
            return TryStartCinematic(cinematicsData.TargetName, cinematicComplete, true, cinematicsData.TransitionDuration, cinematicsData.Zoom);
        }
        else if (!string.IsNullOrEmpty(cinematicsData.LevelId))
        {
            WorldMapLocation location = Singleton<WorldMapManager>.Instance.GetLocationForLevelID(cinematicsData.LevelId);
            // Only x and y of the location are used, because the Vector3 overload forces z anyway.
            return TryStartCinematic(new Vector3(location.transform.position.x, location.transform.position.y), cinematicComplete, true, cinematicsData.TransitionDuration, cinematicsData.Zoom);
        }
        else
        {
            return TryStartCinematic(new Vector3(cinematicsData.ScreenPositionX, cinematicsData.ScreenPositionY), cinematicComplete, true, cinematicsData.TransitionDuration, cinematicsData.Zoom);
        }
    }

    public bool TryStartCinematic(string targetName, Action onTransitionComplete, bool shouldMoveCamera, float transitionTime, float zoom = 0)
    {
        // Uses the first target whose name matches exactly. If none matches, it logs an error and
        // returns false.
        foreach(GameObject target in this.CinematicTargets)
        {
            if (target.name == targetName)
            {   
                return TryStartCinematic(target.transform.position, onTransitionComplete, shouldMoveCamera, transitionTime, zoom);
            }
        }
        
        Debug.LogErrorFormat("Cannot start cinematic to target: {0}, target not found", targetName);
        return false;
    }

    public bool TryStartCinematic(GameObject target, Action onTransitionComplete, bool shouldMoveCamera = true, float transitionTime = 1f, float zoom = 0)
    {
        ScreenTakeoverUI.SetActive(false);
        InputManager.IsZoomDisabled = true;
        // Unlike the data-driven overload, this does not store a completion callback for
        // EndCinematic.
        return TryStartCinematic(target.transform.position, onTransitionComplete, shouldMoveCamera, transitionTime, zoom);
    }

    public bool TryStartCinematic(Action onTransitionComplete) 
    {
        // The position is ignored because the camera does not move. The callback runs right away,
        // and only when the start was accepted.
        bool started = TryStartCinematic(Vector3.one, onTransitionComplete, false, 1, 0);
        if (started && onTransitionComplete != null)
        {
            onTransitionComplete();
        }
        return started;
    }

    public bool TryStartCinematic(Vector3 position, Action onTransitionComplete = null, bool shouldMoveCamera = true, float transitionTime = 1f, float zoom = 0)
    {
        // A cinematic that is already running is not interrupted
        if (_isInCinematicMode)
        {
            return false;
        }

        // z is forced to -10 so the camera is kept at that depth wherever it pans.
        position.z = -10.0f;
        _isInCinematicMode = true;

        this.gameObject.SetActive(true);
        this.HUD.SetActive(false);

        // The bars slide from the off position to the on position over 0.3 seconds.
        LeanTween.value(gameObject, (value) => 
        { 
            TopBlackBar.transform.localPosition = Vector3.Lerp(kTopBarOffPosition, kTopBarOnPosition, value);
            BottomBlackBar.transform.localPosition = Vector3.Lerp(kBottomBarOffPosition, kBottomBarOnPosition, value);
        }, 0.0f, 1.0f, 0.3f);

        // The default zoom of 0 leaves the camera size unchanged.
        if (MainCamera != null && zoom > 0)
        {
            ZoomToSize(zoom, transitionTime);
        }

        if (shouldMoveCamera)
        {
            if (MainCamera != null)
            {
                // The pan starts after 0.1 seconds and calls onTransitionComplete when it
                // finishes.
                LeanTween.move(MainCamera.gameObject, position, transitionTime).setEase(LeanTweenType.easeInOutQuad).setDelay(0.1f).setOnComplete(() =>
                {
                    if (onTransitionComplete != null)
                    {
                        onTransitionComplete();
                    }
                });
            }
            // When both MainCamera and CameraManager are assigned, each path calls
            // onTransitionComplete when its own animation completes.
            if (CameraManager != null)
            {
                // The last argument shrinks as the transition grows: 1 second passes 0.075, and
                // 0.5 seconds passes 0.15.
                this.CameraManager.SwoopTo(position.x, position.y, () =>
                {
                    if (onTransitionComplete != null)
                    {
                        onTransitionComplete();
                    }

                }, 0.075f / transitionTime);
            }
        }


        return true;        
    }

    private void ZoomToSize( float zoom, float transitionTime)
    {
        // Overwritten on every call, so the size restored later is the size before the most recent
        // zoom.
        _currentZoom = MainCamera.orthographicSize;
        // A zoom below 1 keeps the current size. For example, 0.5 tweens from the current size to
        // itself, while 6 tweens to 6.
        float newZoom = zoom >= 1.0f ? zoom : _currentZoom;
        LeanTween.value(_currentZoom, newZoom, transitionTime).setOnUpdate((float value) =>
        {
            MainCamera.orthographicSize = value;
        }).setEase(LeanTweenType.easeInOutQuad);

    }

    private void ReturnToInitialZoom()
    {
        if (_currentZoom > 0)
        {
            // Tweens back to the saved size over 1 second.
            LeanTween.value(MainCamera.orthographicSize, _currentZoom, 1.0f).setOnUpdate((float value) =>
            {
                MainCamera.orthographicSize = value;
            }).setEase(LeanTweenType.easeInOutQuad);
        }
    }

    /// <summary>
    /// Plays the bar tween in reverse after the delay. State is reset only when that tween
    /// completes, so new starts are refused during the 0.3-second slide-out.
    /// </summary>
    public void EndCinematic(float delay = 0.0f)
    {
        LeanTween.value(gameObject, (value) => 
        { 
            TopBlackBar.transform.localPosition = Vector3.Lerp(kTopBarOffPosition, kTopBarOnPosition, value);
            BottomBlackBar.transform.localPosition = Vector3.Lerp(kBottomBarOffPosition, kBottomBarOnPosition, value);
        }, 1.0f, 0.0f, 0.3f).setDelay(delay).setOnComplete(() =>
        {
            _isInCinematicMode = false;
            this.gameObject.SetActive(false);
            this.HUD.SetActive(true);
            InputManager.IsZoomDisabled = false;
            // The zoom is restored only while Game.InLevelOrHome is true.
            if (Game.InLevelOrHome)
            {
                ReturnToInitialZoom();
            }

            if (_onCinematicComplete != null)
            {
                _onCinematicComplete();
                // Cleared after the call, so a callback stored by a new start made inside it is
                // cleared as well.
                _onCinematicComplete = null;
            }
        });
    }

    /// <summary>
    /// Closes a screen takeover. It destroys the prefab, restores the HUD and zoom input, and
    /// tweens back to the saved zoom.
    /// </summary>
    public void OnOKClicked()
    {
        Destroy(_screenTakeoverAnimation);
        this.gameObject.SetActive(false);
        ScreenTakeoverUI.SetActive(false);
        HUD.SetActive(true);
        InputManager.IsZoomDisabled = false;
        ReturnToInitialZoom();

        if (_onCinematicComplete != null)
        {
            // Copied and cleared before the call, so the callback can store a new one.
            Action onComplete = _onCinematicComplete;
            _onCinematicComplete = null;
            onComplete();
        }
    }

    /// <summary>
    /// Maps fixed ids to one-off effects. An unknown id does nothing.
    /// </summary>
    public void StartCustomAnimation(string id)
    {
        if (id == "tower_unlock_camp")
        {
            WorldMapManager.Instance.ShootZomblinTowerPulse("camp");
        }
        else if (id == "tower_unlock_levelrewards")
        {
            WorldMapManager.Instance.ShootZomblinTowerPulse("levelrewards");
        }
        else if (id == "tower_unlock_star")
        {
            WorldMapManager.Instance.ShootZomblinTowerPulse("star");
        }
        else if (id == "tower_unlock_kala")
        {
            WorldMapManager.Instance.ShootZomblinTowerPulse("kala");
        }
        else if (id == "ezra_return_to_life")
        {
            InLevel_UIEventHandler.Instance.PlayEzraFireworks();
        }
        else if (id == "gaias_garden_animation")
        {
            BrataRen.MergeDragons.GGAnalyticsHelper.SendFirstStepsEvent("Level_Start_4", "meet_zomblins", "4");

            Instantiate(Resources.Load("Gaias Garden Intro"));
        }
        else if (id == "first_dragon_merge")
        {
            StartCoroutine(ShowFirstDragonPopup());
        }
    }

    /// <summary>
    /// Plays the celebration sound and waits 1.5 seconds. It then ends the cinematic and plays the
    /// first-dragon animation while swooping to the level's start camera point.
    /// </summary>
    System.Collections.IEnumerator ShowFirstDragonPopup()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Celebrate_FirstDragon_AnimationAudio, 1f);

        yield return new WaitForSeconds(1.5f);
        // The slide-out begins here, and the steps below run at once rather than after it.
        this.EndCinematic();

        Singleton<InLevel_UIEventHandler>.Instance.PlayFirstDragonAnimation();
        CameraManager.Instance.SwoopTo(Game.Instance.CurrentLevel.Data.StartCameraVars.x, Game.Instance.CurrentLevel.Data.StartCameraVars.y);

        BrataRen.MergeDragons.GGAnalyticsHelper.SendFirstStepsEvent("Level_Home", "first_dragon", "9");
    }

    #endregion
}
