/*
 * Builds a credits-style info page and scrolls it upward. Start lays out one Text per entry of
 * GameManager.Instance.infoPageData, stacking them downward from the origin. It enables scrolling
 * after four seconds and the back key after half a second. Update moves the container up at a
 * fixed speed and lets a tap or click pause and resume it. Once the text passes the frontier, it
 * wraps back below the panel. Escape closes the panel while in the info panel state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the info page: the prefab style name, its text, and whether to switch to the Arial
/// font.
/// </summary>
public struct InfoData
{
    public string namePrefab;
    public string text;
    public bool arial;

    public InfoData(string __namePrefab, string __text, bool pArial)
    {
        namePrefab = __namePrefab;
        text = __text;
        arial = pArial;
    }
}

public class InfoPanelController : PanelBase
{
    public Text titleBigPrefab;
    public Text titlePrefab;
    public Text subTitlePrefab;
    public Text textPrefab;
    public Text linkPrefab;

    public RectTransform parentForText;

    private bool canUseBackButton = false;

    /// <summary>
    /// Layout cursor; after building, its y is minus the total height of all lines, which Update
    /// uses to find the end of the text.
    /// </summary>
    private Vector3 _initPosition = new Vector3(0, 0, 0);

    private const float _speedScrolling = 40.0f;
    private bool _isScrolling = false;
    private bool _wasStarted = false;
    private float _frontierForScroll;

    // Use this for initialization
    void Start()
    {
        InitPanel(null);

        _BuildCredits();

        // The frontier is half the panel height plus a 50-unit margin; for example, a panel 1000
        // high gives 550.
        _frontierForScroll = GetComponent<RectTransform>().rect.size.y / 2 + 50;

        Invoke("_StartScroll", 4.0f);
        Invoke("CanUsebackButton", 0.5f);
    }

    void CanUsebackButton()
    {
        canUseBackButton = true;
    }

    void _BuildCredits()
    {
        foreach (InfoData data in GameManager.Instance.infoPageData)
        {
            Text t = null;

            string str = data.text;
            string prName = data.namePrefab;

            if (prName == "titleBig")
            {
                t = Instantiate(titleBigPrefab);
            }
            else if (prName == "title")
            {
                t = Instantiate(titlePrefab);
            }
            else if (prName == "subTitle")
            {
                t = Instantiate(subTitlePrefab);
            }
            else if (prName == "text")
            {
                t = Instantiate(textPrefab);
            }
            else if (prName == "link")
            {
                t = Instantiate(linkPrefab);
            }

            t.text = str;
            if (data.arial == true)
                t.font = InitGame.Instance.arialFont;

            // Lines are parented to parentForText, so moving that one container scrolls the whole
            // stack.
            t.rectTransform.parent = parentForText;
            t.rectTransform.localScale = new Vector3(1, 1, 1);
            t.rectTransform.anchoredPosition = _initPosition;

            // Each line sits directly below the previous one because the cursor moves down by that
            // line's height.
            _initPosition.y -= t.rectTransform.rect.height;
        }
    }

    void _StartScroll()
    {
        _wasStarted = true;
        _isScrolling = true;
    }

    public void CloseInfoPanel()
    {
        NotificationCenter.getI.postNotification("CLOSE_INFO_PANEL_NOTIFY", this.gameObject);
    }

    //---------------------------------------------------------------
    //  implemented interface methods
    //---------------------------------------------------------------

    public override void BackPuttonPressed()
    {
        CloseInfoPanel();
    }

    // Update is called once per frame
    void Update()
    {
        if (_wasStarted == true)
        {
            // On phones, a finished touch toggles scrolling; on other platforms, a left mouse
            // press does.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Ended)
                {
                    _isScrolling = !_isScrolling;
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                _isScrolling = !_isScrolling;
            }

            if (_isScrolling == true)
            {
                Vector2 pos = parentForText.anchoredPosition;
                pos.y += Time.deltaTime * _speedScrolling;

                parentForText.anchoredPosition = pos;

                // The bottom of the text sits at pos.y plus the negative cursor. For example, with
                // content 2000 high and a frontier of 550, it resets once pos.y exceeds 2550. The
                // container then moves to -550, so the text re-enters from below.
                if (_initPosition.y + pos.y > _frontierForScroll)
                {
                    Vector2 v = Vector2.zero;
                    v.y -= _frontierForScroll;
                    parentForText.anchoredPosition = v;
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape only works after the half-second delay and while the panel's buttons are
            // active.
            if (canUseBackButton == true && _isButtonsActive == true)
            {
                // Escape closes the panel only while the game state is INFO_PANEL.
                if (GameManager.Instance.gameState == GameState.INFO_PANEL && GameManager.Instance.gameState != GameState.AD_SHOWING)
                {
                    BackPuttonPressed();
                }
            }
        }
    }
}
