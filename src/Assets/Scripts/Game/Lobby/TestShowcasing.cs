/*
 * Each frame draws a parabola line from center toward target. It takes the horizontal heading from
 * the delta and gets a launch elevation from MathU.CalcGrenadeAngle for the given speed and
 * gravity. It then builds the unit launch direction and passes the flight time to the line. The
 * three showcasing fields are not read here.
 */
using UnityEngine;

public class TestShowcasing : MonoBehaviour
{
    public TankShowcasing showcasing0;
    public TankShowcasing showcasing1;
    public TankShowcasing showcasing2;
    public Transform center;
    public Transform target;
    public float speed = 30f;
    public float gravity = -40f;
    private LineConnecter mLine;
    // Use this for initialization
    void Start()
    {
        Material[] materials = new Material[] { ABM.Load<Material>("effects", "Aim_Line_Mat") };
        mLine = LineConnecter.CreateParabola(center, center, 0.1f, materials);
    }
    
    void Update()
    {
        Vector3 start = center.position;
        Vector3 end = target.position;

        Vector3 delta = end - start;
        double h;
        // Atan2(x, z) gives a heading in radians measured from +z toward +x, which is why Sin
        // feeds x and Cos feeds z.
        float Degree = Mathf.Atan2(delta.x, delta.z);
        MathU.CalcGrenadeAngle(start.x, start.y, start.z, end.x, end.y, end.z, gravity, speed, out h);
        Vector3 direction = new Vector3(Mathf.Sin(Degree) * Mathf.Cos((float)h), Mathf.Sin((float)h), Mathf.Cos(Degree) * Mathf.Cos((float)h));

        // 2·speed·sin(h)/g is the time to return to launch height. Speed 30, direction.y 0.5 and
        // gravity -40 give 0.75.
        float aria = 2 * speed * direction.y / -gravity;
        mLine.SetEndPoint(direction, speed, gravity, 0, aria);
    }
}
