using UnityEngine;

public class focustarget : MonoBehaviour
{
	int mode = 0;
	float scale = 0.1f;
    // Start is called before the first frame update
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
	}
	/// <summary>
	/// Pulses the scale between 0.08 and 0.12 at 0.002 per physics tick. That is about 20 ticks
	/// each way, so the rate follows the fixed timestep, not frame rate.
	/// </summary>
	void FixedUpdate() {
		if (mode == 0) {
			scale += 0.002f;
			if (scale >= 0.12f) {
				mode = 1;
			} 
		} else {
			scale -= 0.002f;
			if (scale <= 0.08f) {
				mode = 0;
			}
		}
		transform.localScale = new Vector3(scale, scale, scale);
	}

}
