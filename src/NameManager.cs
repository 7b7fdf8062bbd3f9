using System.Collections.Generic;
using UnityEngine;

public class NameManager : MonoBehaviour
{
    public List<string> nameList;

    private List<string> givenNames = new List<string>();

    public static NameManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A random entry of nameList. Without canRepeat no name comes twice until every name has been
    /// given, then it starts over.
    /// </summary>
    public string getRandomName(bool canRepeat)
    {
        if (canRepeat)
        {
            return nameList[Random.Range(0, nameList.Count)];
        }
        List<string> freeNames = nameList.FindAll(n => !givenNames.Contains(n));
        if (freeNames.Count == 0)
        {
            givenNames.Clear();
            freeNames = new List<string>(nameList);
        }
        string randomName = freeNames[Random.Range(0, freeNames.Count)];
        givenNames.Add(randomName);
        return randomName;
    }
}
