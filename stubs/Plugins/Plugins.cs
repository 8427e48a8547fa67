// Stand-ins for small engine plug-ins the scripts name: the spiral generator, the Cardboard magnet sensor, the file chooser.
using System;
using UnityEngine;

/// <summary>The spiral shader plug-in: keeps the two colours it draws with.</summary>
public class SpiralGenerator : MonoBehaviour
{
    public Color colorStart = Color.white;
    public Color colorEnd = new Color(0, 0, 0);
}

/// <summary>The Cardboard SDK's magnet trigger: a device, it never fires here.</summary>
public class CardboardMagnetSensor : MonoBehaviour
{
#pragma warning disable 67
    public static event Action OnCardboardTrigger;
#pragma warning restore 67
}

/// <summary>The file chooser component: a scene reference only.</summary>
public class FileChooser : MonoBehaviour
{
}
