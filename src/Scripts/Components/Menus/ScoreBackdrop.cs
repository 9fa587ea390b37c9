/*
 * Waits until the current level exists and has finished loading, then sets the sprite's alpha
 * once, higher in score-puzzle event areas, and disables itself.
 */
using UnityEngine;

public class ScoreBackdrop : MonoBehaviour {
    private const float eventLevelAlpha = 0.6784314f;
    private const float normalAlpha = 0.18039216f;

    void Start()
    {

    }

    void Update()
    {
        if(Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.Data == null || !Game.Instance.CurrentLevel.LoadComplete){
            return;   
        }
            
        UISprite bgSprite = GetComponent<UISprite>();

        if(bgSprite == null)
            return;

        bgSprite.alpha = (Game.InAnEventArea_Type2_ScorePuzzle) ? eventLevelAlpha : normalAlpha;
        // Disabling stops Update, so the alpha is chosen a single time per enable.
        enabled = false;
    }
}
