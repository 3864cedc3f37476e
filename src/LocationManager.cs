using UnityEngine;
  
// Most of the work here is done in the MapPopup script. We just open the
// keyboard here when necessary.
public class LocationManager : MonoBehaviour
{
    public MapPopup locatorMapPopup;
    public BasePopup badZipPopup;
  
    /// <summary>
    /// Filled in by SearchByZip and polled every frame by Update until the user cancels or finishes
    /// typing.
    /// </summary>
    private TouchScreenKeyboard _keyboard;

    void Update()
    {
        // Poll for keyboard result, if it exists.
        if (_keyboard != null)
        {
            if (_keyboard.wasCanceled)
            {
                // Dropping the keyboard on cancel stops the polling, and no search starts.
                _keyboard = null;
            }
            else if (_keyboard.done)
            {
                string zip = _keyboard.text;
                bool validZip = true;
                // Only exactly five ASCII digits pass. The number pad doesn't enforce this, so
                // "1234" or "12a45" shows the bad-ZIP popup.
                if (zip.Length != 5)
                {
                    validZip = false;
                }
                else
                {
                    for (int i = 0; i < zip.Length; i++)
                    {
                        if (zip[i] < '0' || zip[i] > '9')
                        {
                            validZip = false;
                            break;
                        }
                    }
                }
                
                if (validZip)
                {
                    locatorMapPopup.showFromZip(zip);
                }
                else
                {
                    badZipPopup.show();
                }
                
                // Cleared after either outcome so the same result isn't handled again on the next
                // frame.
                _keyboard = null;
            }    
        }
    }

    // Called from the button event
    public void SearchNearMe()
    {
        locatorMapPopup.showNearby();
    }

    // Called from the button event
    public void SearchByZip()
    {
        _keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumberPad, false);
    }
}
