/*
 * Sets up the first-charge and hot-selling featured sections once, in Start.
 */
using UnityEngine;

public class StoreFeatured : MonoBehaviour
{
    public StoreFeaturedFirstCharge pFirstCharge;
    public StoreFeaturedHotSelling pHotSelling;

    void Start()
    {
        pFirstCharge.Setup();
        pHotSelling.Setup();
    }
}
