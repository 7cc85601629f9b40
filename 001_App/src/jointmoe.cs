/*
 * Each frame, shifts the attached Rigidbody's velocity along world Z when GFCInput reports
 * Button01 (forward) or Button03 (backward).
 */
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;


public class jointmoe : MonoBehaviour
{
    private Rigidbody rb;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }
    void Update()
    {
        // Scaling by Time.deltaTime adds 0.1 per second regardless of frame rate, about 0.0017 a
        // frame at 60 fps, and both buttons together cancel out.
        if (GFCInput.Instance.Button(GFCInput.ButtonType.Button01))
            rb.velocity += Vector3.forward * 0.1f * Time.deltaTime;
        if (GFCInput.Instance.Button(GFCInput.ButtonType.Button03))
            rb.velocity += -Vector3.forward * 0.1f * Time.deltaTime;
    }
}
