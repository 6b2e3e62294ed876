/*
 * Scrolls the main texture of one renderer material each frame by setting its offset to Time.time
 * times flowSpeedX and flowSpeedY; at 0.05, the X offset reaches 1 after 20 seconds.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour {
    private Material _material;
	public float flowSpeedX = 0.05F;
    public float flowSpeedY = 0.0F;
    public int MaterialIdx;
	
	// Use this for initialization
	public void Start()
	{
        // A nonzero MaterialIdx selects from the materials array, while 0 uses Renderer.material
        // instead.
        if (MaterialIdx != 0)
        {
            _material = GetComponent<Renderer>().materials[MaterialIdx];
        } else
        {
             _material = GetComponent<Renderer>().material;
        }
        	
	}
	
	// Update is called once per frame
	public void Update ()
	{
        _material.SetTextureOffset("_MainTex", new Vector2(Time.time * flowSpeedX, Time.time * flowSpeedY));       
	}
}
