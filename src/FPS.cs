/*
 * Shows a rounded frames-per-second figure in this object's Text, averaged over a 30-slot circular
 * buffer of per-frame rates.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    Text text;

    float[] buffer = new float[30];
    int pointer = 0;

    void Start()
    { 
        text = GetComponent<Text>();
    }

    void Update()
    {
        buffer[pointer++] = 1.0f / Time.deltaTime;
        // Wraps the write index back to 0 after slot 29.
        pointer %= buffer.Length;

        float total = 0.0f;
        foreach (var v in buffer)
        {
            total += v;
        }

        text.text = Mathf.RoundToInt(total / buffer.Length).ToString();
    }
}
