using UnityEngine;
using System;

/// All Store Locations data
[Serializable]
public class StoreLocations : ScriptableObject 
{
    ///<summary>
    /// All the locations
    ///</summary>
    public StoreLocation[] locations;

}

/// A single store location
[Serializable]
public class StoreLocation
{
    /// Location ID - unique, persistent, not necessarily sequential
    public string number;

    /// Street address
    public string address;

    /// City name
    public string city;

    /// State code
    public string state;

    /// Zip code
    public string zip;

    /// Phone number
    public string phone;

    /// Latitude degrees (North-South)
    public double lat;

    /// Longitude degrees (East-West)
    public double lon;

    /// Easy string conversion of this store
    public override string ToString()
    {
        string phoneFormatted = string.Empty;
        // Any non-empty phone must be at least ten characters. Shorter values make Substring
        // throw.
        if (phone.Length > 0)
        {
            string areaCode = phone.Substring(0, 3);
            string first = phone.Substring(3, 3);
            string second = phone.Substring(6, 4);
            phoneFormatted = string.Format("\n({0}) {1}-{2}", areaCode, first, second);
        }
        // Arguments are out of order on purpose: {4} is the formatted phone, placed after the
        // number, and {5} is the ZIP.
        return string.Format("Store #{0}{4}\n{1}\n{2}, {3} {5}", number, address, city, state, phoneFormatted, zip);
    }
}
