/*
 * Drives a HUD character that briefly changes its face sprite and plays a matching sound, and
 * shows goal or generic speech bubbles that hide themselves after five seconds. Awake maps each
 * non-Normal expression to its clip array, and ShowExpression flips the face, waits a random time,
 * then restores Normal. The isAnimating flag keeps expressions from overlapping, and OnDisable
 * resets the bubbles, face, eyelids and flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SRF;
using UnityEngine;

public class GGEzraHud : MonoBehaviour
{
    public enum Expression
    {
        Normal,
        Happy,
        Excited,
        Worried,
        Surprised,
        Impressed
    }

    public UISprite faceSprite;
    public GameObject eyelids;
    public Animator animator;
    public GGGoalSpeechBubble goalBubble;
    public GGGenericSpeechBubble genericBubble;

    public AudioClip[] happyClips;
    public AudioClip[] worriedClips;
    public AudioClip[] attentionCLips;
    public AudioClip[] impressedClips;
    public AudioClip[] surprisedClips;

    /// <summary>
    /// True for the whole run of ShowExpression; while it is set, SetExpression drops new requests
    /// instead of queueing them.
    /// </summary>
    private bool isAnimating = false;

    private const float K_GOAL_DURATION = 5f;
    private const float K_EXPRESSION_DURATION_MIN = 2f;
    private const float K_EXPRESSION_DURATION_MAX = 5f;

    /// <summary>
    /// Filled in Awake. Normal has no entry, so a Normal expression plays no sound. Excited uses
    /// attentionCLips.
    /// </summary>
    private Dictionary<Expression, AudioClip[]> clips;

    private Dictionary<Expression, string> spriteNames = new Dictionary<Expression, string>()
    {
        {Expression.Normal, "normal"},
        {Expression.Happy, "happy"},
        {Expression.Excited, "excited"},
        {Expression.Worried, "worried"},
        {Expression.Surprised, "surprised"},
        {Expression.Impressed, "impressed"}
    };

    void Awake()
    {
        clips = new Dictionary<Expression, AudioClip[]>();
        clips.Add(Expression.Happy, happyClips);
        clips.Add(Expression.Excited, attentionCLips);
        clips.Add(Expression.Worried, worriedClips);
        clips.Add(Expression.Surprised, surprisedClips);
        clips.Add(Expression.Impressed, impressedClips);
        goalBubble.gameObject.SetActive(false);
        genericBubble.gameObject.SetActive(false);
    }

    /// <summary>
    /// If disabling cuts ShowExpression short, its reset lines never run, so the face, eyelids and
    /// isAnimating are restored here. Otherwise every later SetExpression would be ignored.
    /// </summary>
    void OnDisable()
    {
        HideGenericBubble();
        goalBubble.gameObject.SetActive(false);
        isAnimating = false;
        faceSprite.spriteName = spriteNames[Expression.Normal];
        eyelids.gameObject.SetActive(true);
    }

    public void OnTapGoalBubble()
    {
        goalBubble.gameObject.SetActive(false);
    }

    public void OnTapEzraWorldMap()
    {
        HideGenericBubble();
    }

    public void ShowGoalBubble(string goalPrefabName, int count)
    {
        if (!this.gameObject.activeInHierarchy) return;
        if (Game.InAnEventArea) return;
        if (string.IsNullOrEmpty(goalPrefabName)) return;
        if (MatchObjectDefinition.Definitions.ContainsKey(goalPrefabName) == false) return;

        goalBubble.gameObject.SetActive(true);
        goalBubble.SetInfo(goalPrefabName, count);
        // The hide coroutine runs on the bubble itself, so it stops if the bubble is deactivated
        // first, for example by a tap.
        goalBubble.StartCoroutine(DoAfter(K_GOAL_DURATION, () => { goalBubble.gameObject.SetActive(false); }));
    }

    public void ShowGenericBubble(string spriteName, string text, string info)
    {
        if (!this.gameObject.activeInHierarchy) return;
        if (Game.InAnEventArea) return;

        genericBubble.gameObject.SetActive(true);
        genericBubble.SetInfo(spriteName, text, info);
        genericBubble.StartCoroutine(DoAfter(K_GOAL_DURATION, () => { HideGenericBubble(); }));
    }

    public void HideGenericBubble()
    {
        genericBubble.gameObject.SetActive(false);
    }

    public void SetExpression(Expression expression)
    {
        if (!this.gameObject.activeInHierarchy) return;
        if (spriteNames.ContainsKey(expression) == false)
        {
            Debug.Log("[EzraHUD] Expression is not found: " + expression);
            return;
        }

        // No need to overlap animations
        if (isAnimating || Game.InAHomeArea || Game.InAnEventArea) return;

        // The duration is a random float from 2 to 5 seconds, such as 3.4.
        StartCoroutine(ShowExpression(expression, UnityEngine.Random.Range(K_EXPRESSION_DURATION_MIN, K_EXPRESSION_DURATION_MAX)));
    }

    /// <summary>
    /// With chance 0.3, the roll from 0 to 1 passes about 30% of the time. Any chance of 1 or more
    /// always tries to show the expression.
    /// </summary>
    public void SetExpression(Expression expression, float chance)
    {
        float roll = UnityEngine.Random.Range(0f, 1f);
        if (roll <= chance)
        {
            SetExpression(expression);
        }
    }

    IEnumerator ShowExpression(Expression expression, float duration)
    {
        isAnimating = true;
        animator.SetTrigger("Bounce");
        if (clips.ContainsKey(expression))
        {
            Singleton<AudioManager>.Instance.Play(clips[expression].Random(), 1f);
        }

        faceSprite.spriteName = spriteNames[expression];
        // The eyelids stay visible only for Normal and are hidden for every other expression until
        // the reset below.
        eyelids.gameObject.SetActive(expression == Expression.Normal);
        yield return new WaitForSeconds(duration);
        faceSprite.spriteName = spriteNames[Expression.Normal];
        eyelids.gameObject.SetActive(true);
        isAnimating = false;
    }

    /// <summary>
    /// Plays one clip for the expression without changing the face or touching isAnimating. Normal
    /// has no clips, so nothing plays for it.
    /// </summary>
    public void PlayRandomSound(Expression expression)
    {
        if (!clips.ContainsKey(expression)) return;
        Singleton<AudioManager>.Instance.Play(Globals.RandomElement(clips[expression]), 1f);
    }

    /// <summary>
    /// WaitForSeconds follows Time.timeScale, so bubble timers run longer while game time is slowed
    /// and stall while it is paused.
    /// </summary>
    IEnumerator DoAfter(float time, Action work)
    {
        yield return new WaitForSeconds(time);
        work();
    }
}
