using UnityEngine;
using FENRANO.EventsService;

/// <summary>
/// Continuous score feedback UI management
/// </summary>
public class HUD : Menu<HUD>
{
}
