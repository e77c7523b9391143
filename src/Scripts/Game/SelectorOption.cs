/*
 * Holds references to one option's background sprite and its left and right labels, so the code
 * that adds options can fill them in.
 */
using UnityEngine;

public class SelectorOption : MonoBehaviour
{
    public UISprite background;
    public UILabel labelLeft;
    public UILabel labelRight;
}
