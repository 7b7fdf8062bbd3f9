/*
 * Hands out colors from an inspector-filled list, stepping a shared cursor forward or backward
 * with wrap-around, or picking one at random; the list must hold at least one color.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorManager : MonoBehaviour
{
    public List<Color> colorList;

    private int currentColorIndex;

   
    public static ColorManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The cursor moves before reading, so with three colors and the cursor at 0 successive calls
    /// return indexes 1, 2, 0.
    /// </summary>
    public Color getNextColor()
    {

        currentColorIndex++;
        if (currentColorIndex >= colorList.Count)
        {
            currentColorIndex = 0;
        }
        return colorList[currentColorIndex];
    }

    public Color getPreviousColor()
    {
        currentColorIndex--;
        if (currentColorIndex < 0)
        {
            currentColorIndex = colorList.Count - 1;
        }
        return colorList[currentColorIndex];
    }

    public Color getRandomColor()
    {
        return colorList[Random.Range(0, colorList.Count)];
    }
}
