// Told the new screen size (and whether it is full screen) when the screen changes.
using UnityEngine;

public delegate void OnScreenSizeChange(Vector2 newScreenSize, bool isFullscreen);
