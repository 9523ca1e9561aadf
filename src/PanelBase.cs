/*
 * Base class for canvas panels that can slide vertically into or out of view, switch all their
 * buttons at once and react to the Escape key. InitPanel must run first. It binds the canvas to
 * the main camera, collects the buttons and measures the slide distance, then slides the panel in
 * if shouldDropDown is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PanelBase : MonoBehaviour 
{
    public GameObject[] parentsWithButtns;

    public RectTransform parentForMove;
    public RectTransform backPanel;

    public bool shouldDropDown;
    public bool shouldBeDestroyedWhenDropUp;

    private ArrayList __buttonsArray = new ArrayList();
    private Canvas _canvasUI;

    private float _height;

    private bool _isDroppingDown = true;

    protected bool _isButtonsActive = true;

    public System.Action tempActionAfterDrop;

    public void InitPanel( System.Action pActionAfterDrop = null )
    {
        tempActionAfterDrop = pActionAfterDrop;

        _canvasUI = GetComponent<Canvas>();

        _canvasUI.worldCamera = Camera.main;

        if (parentsWithButtns.Length > 0)
        {
            _StoreButtons();
        }

        if (parentForMove)
        {
            // The slide distance is the moved rect's height times the back panel's vertical scale,
            // so backPanel must be set whenever parentForMove is.
            _height = parentForMove.rect.height * backPanel.localScale.y;
        }

        if (shouldDropDown)
        {
            MovePanel(true);
        }
    }

    /// <summary>
    /// Collects Buttons only from direct children of each listed parent; deeper buttons are not
    /// included.
    /// </summary>
    private void _StoreButtons()
    {
        foreach( GameObject go in parentsWithButtns )
        {
            int count = go.transform.childCount;

            for( int i = 0; i < count; i++ )
            {
                GameObject g = go.transform.GetChild(i).gameObject;

                Button button = g.GetComponent<Button>();

                if ( button )
                {
                    __buttonsArray.Add( button );
                }
            }
        }
    }

    /// <summary>
    /// Destroyed buttons test false and are skipped; the flag also gates the Escape key in Update.
    /// </summary>
    public void SetActiveButtons( bool __isActive )
    {
        foreach( Button g in __buttonsArray )
        {
            if ( g )
            {
                g.enabled = __isActive;
            }
        }

        _isButtonsActive = __isActive;
    }

    /// <summary>
    /// The panel first jumps to its start position, _height when dropping in or 0 when leaving, and
    /// then animates; parentForMove must be set.
    /// </summary>
    public void MovePanel( bool __down )
    {
        _isDroppingDown = __down;

        Vector2 p = parentForMove.anchoredPosition;
        p.y = _isDroppingDown ? _height : 0;

        parentForMove.anchoredPosition = p;

        StartCoroutine( _UpdatePanelPosition() );
    }

    IEnumerator _UpdatePanelPosition()
    {
        // A real-time wait keeps the slide running while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.01f);

        Vector2 __pos = parentForMove.anchoredPosition;
        // Each step covers 30% of the remaining gap; with _height 100 dropping in the positions
        // are 100, 70, 49, 34.3 and so on, until under 0.01, where the panel snaps to the target.
        __pos.y = Mathf.Lerp(__pos.y, _isDroppingDown ? 0 : _height, 0.3f);

        bool __arrived = false;
        if ( _isDroppingDown )
        {
            __arrived = ( __pos.y - 0.01f < 0 );
        } else
        {
            __arrived = ( __pos.y + 0.01f > _height );
        }

        if (__arrived)
        {
            __pos.y = _isDroppingDown ? 0 : _height;

            // Destroy takes effect at the end of the frame, so the action and the position write
            // below still run.
            if ( !_isDroppingDown && shouldBeDestroyedWhenDropUp )
            {
                Destroy( gameObject );
            }

            if (tempActionAfterDrop != null)
            {
                tempActionAfterDrop();
            }
        }
        else
        {
            StartCoroutine(_UpdatePanelPosition());
        }

        parentForMove.anchoredPosition = __pos;
    }

    public virtual void BackPuttonPressed()
    {

    }

    void Update()
    {
        // Escape is ignored while the buttons are disabled or an ad is showing.
        if (
            ( Input.GetKeyDown(KeyCode.Escape) ) &&
            ( _isButtonsActive ) &&
            GameManager.Instance.gameState != GameState.AD_SHOWING
            )
        {
            BackPuttonPressed();
        }
    }
}
