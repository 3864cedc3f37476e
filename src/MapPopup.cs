/*
 * Shows nearby stores in a map popup, starting from the device location or from a ZIP code that a
 * web geocoding request turns into coordinates. Both paths end in showNearLatLon, which filters
 * and sorts the stored locations by distance, builds one button per store in the swiper and
 * downloads a static map image with a marker per store. _running is the shared cancel flag:
 * commonShow sets it, hide clears it, and each coroutine checks it after its waits, so a late
 * response does nothing once the popup is closed. Failures go through error, which swaps the
 * loading bar for a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

public class MapPopup : BasePopup 
{
    public StoreLocations locationData;
    public GameObject markerPrefab;
    public GameObject markerLayer;
    public Swiper locationSwiper;
    public LocationButton locationButtonPrefab;
    public Material mapMaterial;
    public GameObject errorContent;
    public tk2dTextMesh errorText;
    public GameObject loadingContent;
    public tk2dTextMesh locationCounterText;
    public Camera cam2D;

    /// <summary>
    /// Swiper stop for the first page; each further page sits three buttons lower, and buttons are
    /// stacked ButtonHeight apart.
    /// </summary>
    const float SwiperPosition0 = 3.033360f;
    const float ButtonHeight = 3.9351377f;
    const int MapPixelWidth = 512;
    const int MapPixelHeight = 512;
    const int TargetOrthoHeight = 1536;
    const int HalfMapPixelWidth = MapPixelWidth / 2;
    const int HalfMapPixelHeight = MapPixelHeight / 2;

    private LocationButton[] _locButtons;
    private bool _running = false;
    /// <summary>
    /// A 1x1 white texture shown in place of the map while a new search loads.
    /// </summary>
    private Texture2D dummyMapTexture;
    /// <summary>
    /// Last downloaded map, kept so it can be destroyed when the next one replaces it.
    /// </summary>
    private Texture2D _mapTexture;

    const string DisallowedLocationError = "You've disallowed this app from getting your location!";
    const string LocationTimeoutError = "Took too long to acquire a location. Try getting somewhere with a clear view of the sky!";
    const string UnknownLocationError = "Sorry, we couldn't determine your location.";
    const string ZIPGeocodeError = "There was a problem converting your ZIP code into a location! Are you sure it's valid?";
    const string NoLocationsError = "Sorry, we couldn't find any Corner Reels locations nearby.";
    const string MapDownloadError = "Sorry, we couldn't get the map image. You can still look at the locations to the right!";

    /// <summary>
    /// Pairs a store with its computed distance so findLocationsNear can sort by distance.
    /// </summary>
    private class LocDist
    {
        public StoreLocation location;
        public double distance;
    }

    protected override void Awake() {
        base.Awake();

        dummyMapTexture = new Texture2D(1, 1);
        dummyMapTexture.SetPixel(0, 0, Color.white);
        // Apply(true, true) uploads the pixel and marks the texture no longer readable, freeing
        // its CPU-side copy.
        dummyMapTexture.Apply(true, true);

        // The counter text follows the swiper; see swiperPositionChanged.
        locationSwiper.onPositionChanged += swiperPositionChanged;
    }

    public void showNearby()
    {
        commonShow();
        StartCoroutine(getLocationCoro());
    }

    public void showFromZip(string zip)
    {
        commonShow();
        StartCoroutine(geocodeZipCoro(zip));
    }

    /// <summary>
    /// Both entry points call this first, so the old map is hidden and _running is set before any
    /// coroutine starts.
    /// </summary>
    private void commonShow() {
        _running = true;
        
        // Clear the current map and show the loading bar.
        mapMaterial.mainTexture = dummyMapTexture;
        loadingContent.SetActive(true);
        locationCounterText.gameObject.SetActive(false);
        
        show();
    }

    private IEnumerator getLocationCoro()
    {
        // If location services are disabled, inform the user.
        if (!Input.location.isEnabledByUser)
        {
            error(DisallowedLocationError);
            yield break;
        }
        
        // Start location services.
        Input.location.Start(500, 500);
    
        // Wait for location services to start up, for up to 20 seconds.
        int maxWait = 20;
        WaitForSeconds delay = new WaitForSeconds(1f);
        // Polls once a second, at most 20 times. A service still initializing after the last wait
        // has timed out.
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return delay;
            
            // In case the popup was hidden, stop ourselves 
            if (!_running)
            {
                Input.location.Stop();
                yield break;
            }
            
            maxWait--;
        }

        // Still initializing here means the 20 one-second waits ran out.
        if (Input.location.status == LocationServiceStatus.Initializing) 
        {
            Input.location.Stop();
            error(LocationTimeoutError);
            yield break;
        }

        // Any status other than Failed falls through to read lastData.
        if (Input.location.status == LocationServiceStatus.Failed) 
        {
            error(UnknownLocationError);
            yield break;
        }

        // Get the lat/lon from location services
        LocationInfo data = Input.location.lastData;
        
        // We don't need the sensor anymore, let's stop it for the sake of battery life.
        Input.location.Stop();

        // true marks the coordinates as sensor-derived for the map request's sensor parameter.
        showNearLatLon(data.latitude, data.longitude, true);
    }

    private IEnumerator geocodeZipCoro(string zip)
    {
        // These stay zero only until parsing succeeds; every failure path leaves the coroutine
        // before showNearLatLon.
        double lat = 0, lon = 0;

        // The request is awaited outside the try block because C# allows yield break, but not
        // yield return, inside a try that has a catch clause.
        WWW www = new WWW(Uri.EscapeUriString("http://maps.googleapis.com/maps/api/geocode/json?address=" + zip + "&sensor=false"));
        yield return www;

        // Popup closed during the request: the response is dropped silently.
        if (!_running)
        {
            yield break;
        }

        try
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                error(ZIPGeocodeError);
                Debug.Log("GEOCODE: www error: " + www.error);
                yield break;
            }
            else
            {
                Dictionary<string, object> result = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
                // A top-level JSON value that is not an object also ends up null through the
                // as-cast.
                if (result == null)
                {
                    error(ZIPGeocodeError);
                    Debug.Log("GEOCODE: invalid JSON");
                    yield break;
                }

                try
                {
                    // A missing key throws KeyNotFoundException, caught below; a non-string status
                    // throws InvalidCastException, which only the outer catch handles.
                    string status = (string)result["status"];
                    if (status != "OK")
                    {
                        error(ZIPGeocodeError);
                        Debug.Log("GEOCODE: invalid status: " + ((status == null) ? "null" : status));
                        yield break;
                    }
                }
                catch (KeyNotFoundException e)
                {
                    error(ZIPGeocodeError);
                    Debug.Log("GEOCODE: no status field " + e.ToString());
                    yield break;
                }

                try
                {
                    // Walks results[0].geometry.location; each step that lacks the expected JSON
                    // shape reports the same error with its own log line.
                    List<object> results = result["results"] as List<object>;
                    if (results == null)
                    {
                        error(ZIPGeocodeError);
                        Debug.Log("GEOCODE: malformed data (results not an array)");
                        yield break;
                    }

                    if (results.Count == 0)
                    {
                        error(ZIPGeocodeError);
                        Debug.Log("GEOCODE: malformed data (results array empty)");
                        yield break;
                    }

                    Dictionary<string, object> almostThere = results[0] as Dictionary<string, object>;
                    if (almostThere == null)
                    {
                        error(ZIPGeocodeError);
                        Debug.Log("GEOCODE: malformed data (results[0] not an object)");
                        yield break;
                    }

                    Dictionary<string, object> geometry = almostThere["geometry"] as Dictionary<string, object>;
                    if (geometry == null)
                    {
                        error(ZIPGeocodeError);
                        Debug.Log("GEOCODE: malformed data (geometry not an object)");
                        yield break;
                    }

                    Dictionary<string, object> location = geometry["location"] as Dictionary<string, object>;
                    if (location == null)
                    {
                        error(ZIPGeocodeError);
                        Debug.Log("GEOCODE: malformed data (location not an object)");
                        yield break;
                    }

                    // Unboxing needs the boxed value to be exactly a double, so any other number
                    // type throws InvalidCastException and is handled below.
                    lat = (double) location["lat"];
                    lon = (double) location["lng"];
                }
                catch (KeyNotFoundException e)
                {
                    error(ZIPGeocodeError);
                    Debug.Log("GEOCODE: malformed data (no results[0].geometry.location.lat/lng) " + e.ToString());
                    yield break;
                }
                catch (InvalidCastException e)
                {
                    error(ZIPGeocodeError);
                    Debug.Log("GEOCODE: malformed data (invalid data types)  " + e.ToString());
                    yield break;
                }
            }
        }
        catch (Exception e)
        {
            error(ZIPGeocodeError);
            Debug.Log("GEOCODE: something horrid " + e.ToString());
            yield break;
        }

        showNearLatLon(lat, lon, false);
    }

    private void showNearLatLon(double lat, double lon, bool fromSensor)
    {
        // Only show the locations within 25 miles
        StoreLocation[] nearby = findLocationsNear(lat, lon, 25);
        // With no store in range, error hides the loading bar and no buttons or map request are
        // made.
        if (nearby.Length == 0)
        {
            error(NoLocationsError);
            return;
        }
        
        locationCounterText.gameObject.SetActive(true);
        showLocationButtons(nearby);
        // Buttons appear at once; the map replaces the dummy texture only when its download
        // finishes.
        StartCoroutine(downloadMapCoro(nearby, fromSensor));
    }

    private void showLocationButtons(StoreLocation[] locations)
    {
        _locButtons = new LocationButton[locations.Length];

        locationSwiper.transform.parent.localScale = new Vector3(1, 1, 1);
        for (int i = 0; i < locations.Length; i++)
        {
            _locButtons[i] = (LocationButton) Instantiate(locationButtonPrefab);
            _locButtons[i].transform.parent = locationSwiper.transform;
            // Buttons stack downward from the swiper's origin in distance order.
            _locButtons[i].transform.localPosition = new Vector3(0, -i * ButtonHeight, 0);

            _locButtons[i].update(i, locations[i]);
        }

        // One swiper stop per page of three buttons, rounding up: 7 locations give (7 - 1) / 3 + 1
        // = 3 stops, at SwiperPosition0 plus 0, 3 and 6 button heights.
        float[] positions = new float[((locations.Length - 1) / 3) + 1];
        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = SwiperPosition0 + (i * 3 * ButtonHeight);
        }
        locationSwiper.Positions = positions;
        // setPosition fires onPositionChanged, which fills in the counter text; _locButtons must
        // already be assigned by then.
        locationSwiper.setPosition(0);
    }

    private IEnumerator downloadMapCoro(StoreLocation[] locations, bool fromSensor)
    {
        // Base URL
        string url = "http://maps.google.com/maps/api/staticmap?size=" + MapPixelWidth
                + "x" + MapPixelHeight;
        // Increase pixel sizes on retina display
        if (Screen.dpi >= 200)
        {
            url += "&scale=2";
        }

        // Add markers for each location
        int idx = 0;
        foreach (StoreLocation loc in locations)
        {
            string label = string.Empty;
            // Markers are labelled A to Z for the first 26 stores, then 0 to 9 for the next ten,
            // so idx 27 gets 1; from the 37th store on they carry no label.
            if (idx < 26)
                label = "|label:" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[idx];
            else if (idx < 36)
                label = "|label:" + "0123456789"[idx - 26];
            
            // Invariant culture keeps '.' as the decimal separator whatever the device locale,
            // since the numbers go into a URL.
            url += "&markers=color:green" + label + "|" + loc.lat.ToString(CultureInfo.InvariantCulture) + "," + loc.lon.ToString(CultureInfo.InvariantCulture);
            idx++;
        }

        // The whole URL is escaped once here, so the pieces appended above are raw.
        WWW www = new WWW(Uri.EscapeUriString(url + "&sensor=" + (fromSensor? "true": "false")));

        yield return www;
        // A closed popup discards the image without touching the material.
        if (!_running)
        {
            yield break;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            error(MapDownloadError);
            Debug.Log("MAP: www error: " + www.error);
            yield break;
        }

        // The loading bar is cleared only on success. error() clears it on failure. The previous
        // search's map is freed once the new one is in.
        Destroy(_mapTexture);
        mapMaterial.mainTexture = _mapTexture = www.texture;
        loadingContent.SetActive(false);
    }


    /// <summary>
    /// Clearing _running makes any pending coroutine stop at its next check instead of filling a
    /// hidden popup.
    /// </summary>
    public override void hide()
    {
        _running = false;

        if (_locButtons != null)
        {
            foreach (LocationButton locButton in _locButtons)
            {
                Destroy(locButton.gameObject);
            }
            _locButtons = null;
        }

        // Destroy is deferred to the end of the frame, so removing children while enumerating the
        // transform leaves the loop intact.
        foreach (Transform markerTrans in markerLayer.transform)
        {
            Destroy(markerTrans.gameObject);
        }

        loadingContent.SetActive(false);
        errorContent.SetActive(false);
        base.hide();
    }

    private void error(string msg)
    {
        loadingContent.SetActive(false);
        errorContent.SetActive(true);
        errorText.text = msg;
        // Commit applies the new text to the text mesh; without it the old text stays on screen.
        errorText.Commit();
    }

    private void swiperPositionChanged(int pos)
    {
        if (_locButtons == null)
        {
            return;
        }

        // Each swiper position is a page of three buttons. With 7 buttons, position 2 gives btm 6
        // and top 8, clamped to 6, so the text reads Locations 7-7 of 7.
        int btm = pos * 3;
        int top = btm + 2;
        if (top >= _locButtons.Length)
        {
            top = _locButtons.Length - 1;
        }
        
        locationCounterText.text = string.Format("Locations {0}-{1} of {2}\n(Swipe to scroll down)", btm + 1, top + 1, _locButtons.Length);
        locationCounterText.Commit();
    }

    // Great-circle calculation
    private StoreLocation[] findLocationsNear(double ziplat, double ziplon, double radiusInMiles)
    {
        ArrayList nearStoresAndDistances = new ArrayList();
        
        // We first place the ziplat/ziplon into right-hand-side of the equation, since it will be the same for every store.
        float rhspart1 = Mathf.Sin((float) (Mathf.Deg2Rad * ziplat));
        float rhspart2 = Mathf.Cos((float) (Mathf.Deg2Rad * ziplat));
        
        // Find out which locations are within our radius and put them into our list
        foreach (StoreLocation location in locationData.locations) {
            // We now calculate the left-hand-side of the equation for each store
            float lhs = (float) (Mathf.Deg2Rad * location.lat);
            // Spherical law of cosines: the central angle is acos(sin lat1 sin lat2 + cos lat1 cos
            // lat2 cos dLon), and the constant turns that angle in radians into miles. Float
            // rounding can push the argument just above 1 for nearby points, where Acos gives NaN;
            // Min clamps it so an identical point yields 0.
            double distanceInMiles = (3958.5654527664187 * Mathf.Acos(Mathf.Min(1f, Mathf.Sin(lhs) * rhspart1 + Mathf.Cos(lhs) * rhspart2 * Mathf.Cos((float) (Mathf.Deg2Rad * (location.lon - ziplon))))));
            
            // Add to our list
            if (distanceInMiles <= radiusInMiles) {
                LocDist locdist = new LocDist();
                locdist.location = location;
                locdist.distance = distanceInMiles;
                nearStoresAndDistances.Add(locdist);
            }
        }

        // Sort our list by distance
        LocDist[] arr = (LocDist[]) nearStoresAndDistances.ToArray(typeof(LocDist));
        // Nearest first; Array.Sort is not stable, so stores at equal distance may come out in
        // either order.
        Array.Sort(arr, delegate(LocDist a, LocDist b) { return a.distance.CompareTo(b.distance); } );

        // Return our list
        StoreLocation[] nearStoresSorted = new StoreLocation[arr.Length];
        for (int i = 0; i < nearStoresSorted.Length; i++)
        {
            nearStoresSorted[i] = arr[i].location;
        }

        return nearStoresSorted;
    }
}
