/*
 * Rotates through the inspector-listed maps in shuffled order: each map appears once per cycle,
 * the order is reshuffled when a cycle ends, and only the active map and its matching plane are
 * enabled. planeList is indexed in step with mapList. getActiveMapPositionList gives callers the
 * active map's child positions in random order as spawn candidates.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MapManager : MonoBehaviour
{
    public List<GameObject> mapList;
    public List<GameObject> planeList;
    public int activeMapIndex;

    public static MapManager instance;

    void Awake()
    {
        instance = this;
    }
    List<int> indexList = new List<int>();
    [HideInInspector]
    public int counter = -1;

    public void init()
    {
        for (int i = 0; i < mapList.Count; i++)
        {
            indexList.Add(i);
        }
        indexList = indexList.OrderBy(a => System.Guid.NewGuid()).ToList(); //upttse a == random order

        activateNextMap();
    }

    public void activateNextMap()
    {
        counter++;
        if(counter >= indexList.Count){
            counter = 0;
            indexList = indexList.OrderBy(a => System.Guid.NewGuid()).ToList(); //upttse a == random order
        }
        activeMapIndex = indexList[counter];

        for (int i = 0; i < mapList.Count; i++)
        {
            mapList[i].SetActive(activeMapIndex == i);
            planeList[i].SetActive(activeMapIndex == i);
        }
       
    }

    public List<Vector3> getActiveMapPositionList()
    {
        //löp mapin spawnpoints child ları
        //listeye ekle.
        List<Vector3> list = new List<Vector3>();
        // GetComponentsInChildren also returns the map's own transform; the position test below
        // drops it, and children on layer 8 are skipped.
        Transform[] spawnPointTransforms = mapList[activeMapIndex].GetComponentsInChildren<Transform>();
        foreach (Transform spawnTransform in spawnPointTransforms)
        {
            if (spawnTransform.position != mapList[activeMapIndex].transform.position && spawnTransform.gameObject.layer != 8)
            {
                list.Add(spawnTransform.position);
            }
        }
        // Shuffled so callers taking the first entry get a random spawn point.
        list = list.OrderBy(a => System.Guid.NewGuid()).ToList(); //upttse a == random order
        return list;
    }

}
