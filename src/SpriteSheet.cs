/*
 * Plays a flipbook from a texture grid by moving the material's offset to one cell at a time, at
 * _fps cells per second, looping over all _uvTieX × _uvTieY cells.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour {

	private Vector2 _size;
	private Renderer _myRenderer;
	
	public int _uvTieX = 1;
	public int _uvTieY = 1;

	public int _fps = 10;

	
	// Use this for initialization
	void Start () {
		_size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY);
		
		_myRenderer = GetComponent<Renderer>();
		
		if(_myRenderer == null){
			enabled = false;
		}
	}
	
	 int _lastIndex = -1;
	// Update is called once per frame
	void Update () {
		int index =  (int) ( Time.timeSinceLevelLoad * _fps ) % ( _uvTieX * _uvTieY );
		
		if(index != _lastIndex){		
			int u = index % _uvTieX;	
			int v = index / _uvTieX;
			
			// Example: in a 4×2 grid, cell 5 gives u 1, v 1 and offset (0.25, 0). Rows count down
			// from the top.
			Vector2 offset = new Vector2 (u * _size.x, 1.0f - _size.y - v * _size.y);
	
			// set the texture values
            _myRenderer.material.SetTextureOffset("_MainTex", offset);
            _myRenderer.material.SetTextureScale("_MainTex", _size);


            _lastIndex = index;
		}
		
	}
}
