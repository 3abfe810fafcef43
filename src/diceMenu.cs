/*
 * Places the menu GameObject next to a screen point and sets which of its three buttons are
 * usable. showMenu maps the point into the menu's local space and clamps it horizontally. A frozen
 * state disables roll and color and relabels freeze.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class diceMenu : MonoBehaviour
{
    public GameObject btnFreeze;
    public GameObject btnRoll;
    public GameObject btnColor;

    private Vector3 pos;
    private Vector3 offset = new Vector3(0, 0, 0);
    /// <summary>
    /// Only a starting value, because showMenu recomputes scale from the current screen height on
    /// every call.
    /// </summary>
    private float scale = 854f / Screen.height;

    // Use this for initialization
    void Start()
    {
        btnRoll.GetComponent<UIButton>().defaultColor = Color.white;
        btnColor.GetComponent<UIButton>().defaultColor = Color.white;
    }

    public void showMenu(Vector3 screenPos, bool isFrozen)
    {
        scale = 526 / (float)Screen.height;
        gameObject.SetActiveRecursively(true);
        // Shifts the pixel point so the screen centre is the origin, then scales it. For example,
        // height 526 gives scale 1, so x 1000 on a 1052-wide screen becomes 474. z is fixed at -4.
        pos = scale * (new Vector3(screenPos.x - Screen.width / 2, screenPos.y - Screen.height / 2, -4)) + offset;

        // Keeps x between the left and right screen edges. With width 1052 and scale 1 that range
        // is -526 to 526, so 474 stays.
        pos.x = Mathf.Min(Mathf.Max(pos.x, -scale * (Screen.width / 2 + offset.x)), 0.5f * Screen.width * scale - offset.x);

        transform.localPosition = pos;

        if (isFrozen)
        {
            btnFreeze.GetComponentInChildren<UILabel>().text = "Unfreeze";
            btnRoll.GetComponent<UIButton>().isEnabled = false;
            btnColor.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            btnFreeze.GetComponentInChildren<UILabel>().text = "Freeze";
            btnRoll.GetComponent<UIButton>().isEnabled = true;
            btnColor.GetComponent<UIButton>().isEnabled = true;
        }
    }

    public void hideMenu()
    {
        gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Hides the menu 0.05 seconds after it starts, instead of in the same frame as hideMenu.
    /// </summary>
    IEnumerator crtHideMenu()
    {
        yield return new WaitForSeconds(0.05f);
        gameObject.SetActiveRecursively(false);
    }

    public bool isActive()
    {
        return gameObject.active;
    }
}
