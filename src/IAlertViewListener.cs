/*
 * Declares positive and negative alert-button callbacks, each receiving a string argument.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Runtime.CompilerServices;

public interface IAlertViewListener
{
    void onAlertButtonClicked(string s);

    void onAlertNegativeButtonClicked(string s);
}
