/*
 * Colours the main block's LED material every frame from Robo_2, the battery mode and the
 * connection state.
 */
using UnityEngine;

public class MainBlockLed : MonoBehaviour
{
    Material material;
    Color yellow;
    Color green;
    Color orange;
    Color red;

    void Start()
    {
        material = GetComponent<MeshRenderer>().materials[6];
        yellow = new Color(1, 1, 0);
        green = new Color(0, 1, 0);
        orange = new Color(1, 0.5f, 0);
        red = new Color(1, 0, 0);
    }

    void Update() {
        if(RoboInterface.Robo_2) {
            // When Robo_2 is set and the robot is connected with battery mode 2 or 3, the LED
            // pulses orange; otherwise it shows green.
            if ((RoboInterface.batteryMode == 2 || RoboInterface.batteryMode == 3) && RoboPlugin.ConnectionState == RoboPlugin.StateConnected) {
                // |sin(t·π/3)| peaks every 3 seconds, fading between transparent and full orange.
                float t = Mathf.Abs(Mathf.Sin(Time.time * Mathf.PI / 3.0f));
                Color c = Color.Lerp(Color.clear, orange, t);
                material.SetColor("_Color", c);
            } else {
                material.SetColor("_Color", green);
            }
        } else {
            // Without Robo_2, the same condition shows solid red, and yellow otherwise.
            if ((RoboInterface.batteryMode == 2 || RoboInterface.batteryMode == 3) && RoboPlugin.ConnectionState == RoboPlugin.StateConnected) {
                material.SetColor("_Color", red);
            } else {
                material.SetColor("_Color", yellow);
            }
        }
    }
}
