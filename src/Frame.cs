/*
 * Opens the Frame menu and writes its two title texts, and Hide closes it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Frame : Menu<Frame>
{
	public Text topTitle;
	public Text menuTitle;

	public static void Show(string topTitle, string menuTitle)
	{
		Open();

		Instance.menuTitle.text = menuTitle;
		Instance.topTitle.text = topTitle;
	}

	public static void Hide()
	{
		Close();
	}
}
