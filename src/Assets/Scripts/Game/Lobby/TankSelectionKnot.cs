/*
 * Builds one UISprite marker per inventory vehicle. The first child serves as both template and
 * first entry, a clone is added under the same parent for each further vehicle, and UIGrid lays
 * them out. With no vehicles the template is still kept. mCollections holds the sprites in
 * inventory order.
 */
using System.Collections.Generic;
using UnityEngine;

public class TankSelectionKnot : MonoBehaviour
{
    private UIGrid mGrid;
    private List<Instance.Vehicle> mVehicles;
    private List<UISprite> mCollections = new List<UISprite>();

    void Start()
    {
        mGrid = GetComponent<UIGrid>();

        Transform child = transform.GetChild(0);

        if (child)
        {
            mVehicles = LocalInventory.GetListOf<Instance.Vehicle>();
            mCollections.Add(child.GetComponent<UISprite>());

            // Starts at 1 because the template child already stands for the first vehicle.
            for (int i = 1; i < mVehicles.Count; ++i)
            {
                GameObject go = GameObject.Instantiate(child.gameObject) as GameObject;
                go.transform.SetParent(transform, false);
                mCollections.Add(go.GetComponent<UISprite>());
            }

            mGrid.Reposition();
        }
    }
}
