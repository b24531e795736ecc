/*
 * Shows a title and value in a banner for two seconds, then closes it and waits 0.1 s more, so a
 * caller that yields SetTitle resumes about 2.1 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MessageBanner : Menu<MessageBanner>
{
    public Text title;
    public Text value;


    public static IEnumerator SetTitle(string title, string value)
    {
        Menu<MessageBanner>.Open();
        Menu<MessageBanner>.Instance.title.text = title;
        Menu<MessageBanner>.Instance.value.text = value;
        yield return new WaitForSeconds(2f);
        Menu<MessageBanner>.Close();
        yield return new WaitForSeconds(0.1f);
    }
}
