// Stand-in for NGUI: the button and label that the die menu sets.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color defaultColor;
	public bool isEnabled = true;
}

public class UILabel : MonoBehaviour
{
	public string text = "";
}
