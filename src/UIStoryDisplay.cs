/*
 * Presents story dialogue lines one at a time in a popup, with a character model on each side.
 * SetStoryController must be called before any playback, since every step reads storyController;
 * SetData fills the title and background and hides all speaker widgets. Each OnClickNext pulls the
 * next StoryData from the controller, builds the models on the first line, shows who speaks and
 * pops the dialog in. When the lines run out or the player skips, EndPlay hides the popup for the
 * story still to come or destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIStoryDisplay : MonoBehaviour
{
    public const string CHARACTER_SPRITE_SET = "CharacterSmallIcon";

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Image background;
    [SerializeField]
    private GameObject dialog;
    [SerializeField]
    private Text words;

    [SerializeField]
    private Image arrowLeft;
    [SerializeField]
    private Image arrowRight;
    [SerializeField]
    private GameObject dobbleContainer;
    [SerializeField]
    private GameObject singgleContainer;

    [SerializeField]
    private Image dobbleDarkImage;
    [SerializeField]
    private Image singgleDarkImage;

    private StoryController storyController;

    private SpriteSet _characterSpriteSet;
    private bool isSetCharacter = false;

    private GameObject dobbleObj;
    private GameObject singgleObj;
    private StoryData storyData = new StoryData();
    private Sprite backgroundSprite;


    private void OnDisable()
    {
        // Disabling destroys the spawned models and resets the flag, so a popup reused for the
        // outro spawns fresh models instead of stacking them.
        isSetCharacter = false;
        Destroy(dobbleObj);
        Destroy(singgleObj);
    }

    private void OnDestroy()
    {
        backgroundSprite = null;
    }

    public void OnClickNext()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        PlayNext();
    }

    public void OnSkip()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        // Skipping raises the PVE level tutorial trigger for the current mission, closes the popup
        // and ends whichever of intro or outro is playing. A Destroy inside EndPlay is deferred to
        // the end of the frame, so the lines after it still run.
        MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelTutorialTrigger), BattleManager.Instance.battleData.missionId);
        EndPlay();
        if (storyController.IntroStoryState == StoryController.EStoryState.playing)
        {
            storyController.EndIntroStory();
        }
        if (storyController.OutroStoryState == StoryController.EStoryState.playing)
        {
            storyController.EndOutroStory();
        }
    }

    public void SetData(BattleData battleData)
    {
        // The title reads as the localized level word, the level number, a comma and the localized
        // chapter name.
        titleText.text = LocalizationManager.Get("LOC_PVE_LEVEL") + " " + battleData.level + ", " + LocalizationManager.Get(battleData.chapterName);
        // The chapter number follows a literal "0" in the resource path, so chapter 3 gives a path
        // ending in "03" and chapter 12 one ending in "012".
        backgroundSprite = Resources.Load<Sprite>(string.Format("introoutro_Popup_ storybackground_0{0}", battleData.chapter));

        background.sprite = backgroundSprite;
        SetStoryMode();
    }
    private void SetCharacter()
    {
        if (_characterSpriteSet == null)
        {
            _characterSpriteSet = Resources.Load<SpriteSet>(CHARACTER_SPRITE_SET);
        }
        // The story type of the first line played decides which models are built: the character
        // named by the controller's dobbleID for one_dobble, the SINGGLE prefab for one_singgle,
        // and both for dobble_singgle.
        if (storyData.storyType == StoryData.EStoryType.one_dobble)
        {
            DobbleCharacterProperty dp = null;
            if (MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(storyController.dobbleID, out dp))
            {
                dobbleDarkImage.sprite = _characterSpriteSet[dp.icon];
                GameObject go = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(dp.artAsset);
                if (go != null)
                {
                    dobbleObj = Instantiate(go);
                    dobbleObj.transform.SetParent(dobbleContainer.transform);
                    dobbleObj.transform.localPosition = Vector3.zero;
                    // The x and y scale are reset to 1 while the sign of z is kept; Mathf.Sign
                    // turns a z of 0 into 1.
                    dobbleObj.transform.localScale = new Vector3(1f, 1f, Mathf.Sign(dobbleObj.transform.localScale.z));
                }
            }

        }
        if (storyData.storyType == StoryData.EStoryType.one_singgle)
        {
            GameObject Go = Resources.Load("SINGGLE") as GameObject;
            if (Go != null)
            {
                singgleObj = Instantiate(Go);
                singgleObj.transform.SetParent(singgleContainer.transform);
                singgleObj.transform.localPosition = Vector3.zero;
                singgleObj.transform.localScale = new Vector3(1f, 1f, Mathf.Sign(singgleObj.transform.localScale.z));
            }
        }
        if (storyData.storyType == StoryData.EStoryType.dobble_singgle)
        {
            DobbleCharacterProperty dp = null;
            if (MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(storyController.dobbleID, out dp))
            {
                dobbleDarkImage.sprite = _characterSpriteSet[dp.icon];
                GameObject go = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(dp.artAsset);
                if (go != null)
                {
                    dobbleObj = Instantiate(go);
                    dobbleObj.transform.SetParent(dobbleContainer.transform);
                    dobbleObj.transform.localPosition = Vector3.zero;
                    dobbleObj.transform.localScale = new Vector3(1f, 1f, Mathf.Sign(dobbleObj.transform.localScale.z));
                }
            }
            GameObject Go = Resources.Load("SINGGLE") as GameObject;
            if (Go != null)
            {
                singgleObj = Instantiate(Go);
                singgleObj.transform.SetParent(singgleContainer.transform);
                singgleObj.transform.localPosition = Vector3.zero;
                singgleObj.transform.localScale = new Vector3(1f, 1f, Mathf.Sign(singgleObj.transform.localScale.z));
            }
        }
        // The flag is set even when no model was found, so building is not retried until the popup
        // is disabled.
        isSetCharacter = true;
    }

        private void SetStoryMode()
        {
            // All speaker widgets start hidden; ShowCharacter reveals the correct side with the
            // first line.
            dobbleDarkImage.gameObject.SetActive(false);
            singgleDarkImage.gameObject.SetActive(false);
            arrowLeft.gameObject.SetActive(false);
            arrowRight.gameObject.SetActive(false);
            dobbleContainer.SetActive(false);
            singgleContainer.SetActive(false);
        }

        public void SetStoryController(StoryController storyController)
        {
            this.storyController = storyController;
        }

        private void PlayNext()
        {
            storyData = storyController.GetNextStoryData();
            if (!isSetCharacter)
            {
                SetCharacter();
            }
            // A null entry means the story has no more lines, and the popup ends.
            if (storyData != null)
            {
                StartCoroutine(ShowCharacter());
                StartCoroutine(ShowDialog());
                words.text = LocalizationManager.Get(storyData.words);
            }
            else
            {
                EndPlay();
            }
        }

        private IEnumerator ShowDialog()
        {
            // The dialog grows from half size to full size over 0.3 seconds with an overshooting
            // ease. LeanTween runs the tween, so the coroutine ends at once.
            dialog.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            LTDescr lt1 = LeanTween.scale(dialog, new Vector3(1f, 1f, 1f), 0.3f);
            lt1.setEase(LeanTweenType.easeOutBack);
            yield break;
        }

        private IEnumerator ShowCharacter()
        {
            if (storyData.storyType == StoryData.EStoryType.one_dobble)
            {
                SetDobbleSpeakWithSinggle(false);
            }
            if (storyData.storyType == StoryData.EStoryType.one_singgle)
            {
                SetSinggleSpeakWithDobble(false);
            }
            if (storyData.storyType == StoryData.EStoryType.dobble_singgle)
            {
                // In a two-speaker story, each line's dobbleID chooses the speaker: "Singgle" puts
                // the speaker on the right and any other ID on the left, with the dark image of
                // the silent side shown.
                if (storyData.dobbleID == "Singgle")
                {
                    SetSinggleSpeakWithDobble(true);
                }
                else
                {
                    SetDobbleSpeakWithSinggle(true);
                }
            }
            
            yield break;
        }

        /// <summary>
        /// The speaking side shows its model and its arrow; the silent side hides its model and
        /// shows its dark image only when asked.
        /// </summary>
        private void SetDobbleSpeakWithSinggle(bool isShowSinggle)
        {
            singgleDarkImage.gameObject.SetActive(isShowSinggle);
            arrowRight.gameObject.SetActive(false);
            singgleContainer.SetActive(false);
            dobbleDarkImage.gameObject.SetActive(false);
            arrowLeft.gameObject.SetActive(true);
            dobbleContainer.SetActive(true);
        }
        private void SetSinggleSpeakWithDobble(bool isShowDobble)
        {
            singgleDarkImage.gameObject.SetActive(false);
            arrowRight.gameObject.SetActive(true);
            singgleContainer.SetActive(true);
            dobbleDarkImage.gameObject.SetActive(isShowDobble);
            arrowLeft.gameObject.SetActive(false);
            dobbleContainer.SetActive(false);
        }

        private void EndPlay()
        {

            // The popup is destroyed once neither story remains: intro over with the outro absent
            // or over, or intro absent with the outro over. Any other combination, such as an
            // intro that is over with an outro still pending, only deactivates it so it can be
            // shown again.
            if (storyController.IntroStoryState == StoryController.EStoryState.over)
            {
                if (storyController.OutroStoryState == StoryController.EStoryState.no_story || storyController.OutroStoryState == StoryController.EStoryState.over)
                {
                    Destroy(this.gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            else if (storyController.IntroStoryState == StoryController.EStoryState.no_story)
            {
                if (storyController.OutroStoryState == StoryController.EStoryState.over)
                {
                    Destroy(this.gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private IEnumerator DelayedEndPlay()
        {
            // Polls once per frame until the tutorial fade reports finished, then hides the popup.
            while (!MonoSingleton<TutorialManager>.instance.isFadeFinished)
                yield return 0;

            gameObject.SetActive(false);
        }


}
