// Stand-in for SpriteManager: demo only names these types.
using UnityEngine;

public class LinkedSpriteManager : MonoBehaviour { }

public class Sprite { }
