/*
 * Lets a caller play UIFXManager's glitch animation on this object.
 */
using UnityEngine;


namespace Bravavia
{
	public class TestShader : MonoBehaviour
	{
		
		public void Animate(){
			UIFXManager.Instance.PlayGlitchAnimation(this.gameObject);	
			}
			
		
		
	}
}
