/*
 * Scrolls the renderer's main texture continuously, shifting the offset by velocidadX and
 * velocidadY per second.
 */
using UnityEngine;

public class UV_Animado : MonoBehaviour
{

	private Material uvanimado;
	public float velocidadX = 1.0f;
	public float velocidadY = 2.0f;

	


	void Start ()
	{
				uvanimado = GetComponent<Renderer> ().material;
	}

	void Update ()
	{
		
		uvanimado.mainTextureOffset = new Vector2 (velocidadX * Time.time, velocidadY * Time.time);
	}

}
