/*
 * Shows a network's SSID and picks a signal-strength sprite from levels by RSSI.
 */
using UnityEngine;
using UnityEngine.UI;

public class Network : MonoBehaviour {
    public Text    ssid;
    public Image   signal;
    public Sprite[] levels;

    public void SetSSID(string name) {
        ssid.text = name;
    }

    /// <summary>
    /// Clamps RSSI to -100..-55 dBm and maps it linearly, truncating down. With 5 sprites, -80
    /// gives 20 × 4 / 45 ≈ 1.78, so sprite 1.
    /// </summary>
    public void SetStrength(int rssi) {
        int maxRssi = -55;
        int minRssi = -100;

        int level;

        if (rssi <= minRssi)
            level = 0;
        else if (rssi >= maxRssi)
            level = levels.Length - 1;
        else {
            float inputRange  = maxRssi - minRssi;
            float outputRange = levels.Length - 1;
            level = (int) ((rssi - minRssi) * outputRange / inputRange);
        }

        signal.sprite = levels[level];
    }
}
