using UnityEngine;

/// <summary>
/// The holder of the world map's background pieces (MapContent.m_backgroundMapContainer).
/// </summary>
public class BackgroundMapContainer : MonoBehaviour
{
}
