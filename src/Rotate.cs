using UnityEngine;

/// <summary>
/// Spins the object around Y while a touch drag is under way. Each step is a fixed amount, and only
/// its sign follows the drag.
/// </summary>
public class Rotate : MonoBehaviour {

    float _firstContact;
    float _distance;
    float _distance2;
    float _dpi;
    float _width;
    float _velocidad;
    bool _on;

    float lerpSpeed;
    float xDeg;
    float yDeg;
    Quaternion fromRotation;
    Quaternion toRotation;

    void Start(){
        _dpi = Screen.dpi;
        _width = Screen.width;
        // The speed in degrees per frame is the screen width divided by half an inch of pixels.
        // For example, 1080 px wide at 432 dpi gives 1080 / 216 = 5 degrees. When Screen.dpi is 0,
        // the speed is zero.
        _velocidad = _dpi > 0f ? _width / (_dpi * .5f) : 0f;
  }

    /// <summary>
    /// The direction comes from the sign of the current drag, measured from where the touch began.
    /// </summary>
    void rotatethis()
    {
        if (_distance < 0f)
        {
            Vector3 rotacion = new Vector3(0f, _velocidad, 0.00f);
            transform.Rotate(rotacion);
        }
        else
        {
            Vector3 rotacion = new Vector3(0f, -_velocidad, 0.00f);
            transform.Rotate(rotacion);
        }    
    }

    void OnMouseDown()
    {
        _on = true;
    }

    void OnMouseDrag()
    {
    }

    void OnMouseUp()
    {
        _on = false;
    }

   

    void Update ()
    {     
       int numberOfTouches = Input.touchCount;

       for (int i = 0; i < numberOfTouches; ++i)
        {
            switch (Input.GetTouch(i).phase)
            {
                // Every touch phase reads touch 0, so with several fingers all of them act on the
                // first finger's position.
                case TouchPhase.Began:                
                    _firstContact = Input.GetTouch(0).position.x;                   
                    break;
                case TouchPhase.Moved:
            // Rotation only happens after OnMouseDown has hit this object's collider.
            if (_on == true)
            {
                _distance = Input.GetTouch(0).position.x - _firstContact;
                rotatethis();
            }
                    break;
                case TouchPhase.Ended:                    
                    _distance2 = Input.GetTouch(0).position.x - _firstContact;                          
                    break;
                case TouchPhase.Canceled:
                   _distance = 0;
                    _distance2 = 0;
                    break;
            }
        }
	}
}
