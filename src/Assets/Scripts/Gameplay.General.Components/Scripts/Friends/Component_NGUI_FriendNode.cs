/*
 * Shows up to three friend profile pictures as overlapping child frames. Tapping the node slides
 * them apart or back together. Init must run before OnNodeTapped, because it creates the frames
 * and sets the count that the tap and tween loops use.
 */
using UnityEngine;

public class Component_NGUI_FriendNode : MonoBehaviour
{

    public GameObject framePrefab;
    public Component_NGUI_CampProfilePic[] profilePics;
    
    public bool enableNGUIInput;

    public float collapsedDistance = 8f;
    public float expandedDistance = 35f;

    private int _friendCount;
    private bool _isExpanded;

    public void Init (string[] urls)
    {
        // Only the first three URLs are used: five URLs give three frames, and an empty array
        // gives none.
        _friendCount = Mathf.Min(urls.Length, 3);
        profilePics = new Component_NGUI_CampProfilePic[_friendCount];

        for (int i = 0; i < _friendCount; i++)
        {
            // Each frame is parented, positioned and scaled in local space, so its collapsed spot
            // is collapsedDistance times its index along x.
            profilePics[i] = Instantiate(framePrefab).GetComponent<Component_NGUI_CampProfilePic>();
            profilePics[i].transform.SetParent(transform);
            profilePics[i].transform.localPosition = GetLocalPicturePositionAtIndex(i);
            profilePics[i].transform.localScale = Vector3.one;
            profilePics[i].Init(urls[i]);

            UISprite maskSprite = profilePics[i].GetComponent<UISprite>();
            if (maskSprite != null)
            {
                // Later frames draw behind earlier ones, and each picture draws just behind its
                // own mask: index 0 gets mask 0 and picture -1, while index 1 gets mask -2 and
                // picture -3.
                maskSprite.depth = -i * 2;
                profilePics[i].ProfilePicture.depth = (-i * 2) - 1;
            }
            else //Use Sprite Renderers!
            {
                profilePics[i].GetComponent<SpriteRenderer>().sortingOrder = -i * 2;
                profilePics[i].SpriteRenderer.sortingOrder = (-i * 2) - 1;
            }
        }
    }

    public void OnNodeTapped()
    {
        // A single picture has nothing to spread out, so the tap does nothing and plays no sound.
        if (_friendCount == 1) return;
        
        if (_isExpanded)
        {
            CollapsePictures();
        }
        else
        {
            ExpandPictures();
        }
        
        // The flag flips after the tweens start, so each tap reverses the previous one.
        _isExpanded = !_isExpanded;
        
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_MapToggleGroupExpand);
    }
    
    void ExpandPictures()
    {
        for (int i = 0; i < _friendCount; i++)
        {
            // The expanded offset adds to the collapsed position: with 8 and 35, index 2 moves to
            // 16 + 70 = 86.
            Vector3 targetPos = GetLocalPicturePositionAtIndex(i) + new Vector3(i*expandedDistance, 0f, 0f);
            LeanTween.moveLocal(profilePics[i].gameObject, targetPos, 0.3f).setEase(LeanTweenType.easeOutBack);
        }
    }
    
    void CollapsePictures()
    {
        for (int i = 0; i < _friendCount; i++)
        {
            Vector3 targetPos = GetLocalPicturePositionAtIndex(i);
            // Collapsing tweens back to the same positions Init used, with the same 0.3 second
            // ease.
            LeanTween.moveLocal(profilePics[i].gameObject, targetPos, 0.3f).setEase(LeanTweenType.easeOutBack);
        }
    }

    private Vector3 GetLocalPicturePositionAtIndex(int i)
    {
        return new Vector3(collapsedDistance * i, 0f, 0f);
    }
}
