/*
 * Main menu subtype with no added behaviour, created by the classic controller at start.
 */
using UnityEngine;

public class MainMenuClassicOffline : MainMenu
{
}
