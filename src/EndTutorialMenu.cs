/*
 * Closes this menu, and when the player chooses to end the tutorial, raises a TutorialEvent with
 * running false.
 */
using UnityEngine;
using FENRANO.EventsService;



public class EndTutorialMenu : Menu<EndTutorialMenu>
{
    public void HandleSelection(bool endTutorial)
    {
        Menu<EndTutorialMenu>.Close();

        if (endTutorial)
        {
            EventDispatcher.Raise(new TutorialEvent(false));
        }
    }
}
