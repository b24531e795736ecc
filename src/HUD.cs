using UnityEngine;
using FENRANO.EventsService;

/// <summary>
/// Continous score feedback UI managment
/// </summary>
public class HUD : Menu<HUD>
{
}
