using UnityEngine;

public class LavaFlow : MonoBehaviour
{
	private Material _material;
	public float flowSpeed = 0.05F;
	
	// Use this for initialization
	public void Start()
	{
        // Reading .material gives this renderer its own material copy, so shared users of the
        // material are not scrolled.
        _material = GetComponent<Renderer>().material;

        if (_material == null)
        {
            Debug.LogError("No Material found on Lava Flow");
        }
			
	}
	
	// Update is called once per frame
	public void Update ()
	{
        // At 0.05 the texture moves one full width every 20 seconds.
        _material.SetTextureOffset ("_MainTex", new Vector2(Time.time * flowSpeed, 0));
        
	}
}
