/*
 * Tests the store locator against two local HTTP endpoints: the maps stub process, and a
 * hand-written listener that replies with whatever Status and Body a test sets. Maps is an xunit
 * class fixture, so one instance serves every test in LocatorTests. It installs itself as
 * HttpClient.DefaultProxy, and GetProxy returns To, so the game's requests reach the stub or the
 * fake without their URLs changing. Each test constructor points To at the stub; a test that needs
 * set answers switches it to Fake.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The maps service (stubs/MapsServer) started on 127.0.0.1, and a second local service that gives
/// set answers; the game's unchanged URLs reach whichever is chosen through the proxy setting.
/// </summary>
public sealed class Maps : IDisposable, IWebProxy
{
    readonly Process _server;
    /// <summary>
    /// Port 0 lets the OS pick a free port, and Fake is built from the one it picked.
    /// </summary>
    readonly TcpListener _fake = new TcpListener(IPAddress.Loopback, 0);
    public readonly Uri Server, Fake;
    public Uri To;
    public string Status, Body;   // the set answer to a geocode request; map requests fail

    public Maps()
    {
        // Binds port 0 only to learn a free port number, then releases it so the stub process can
        // bind that port itself.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Server = new Uri("http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/");
        free.Stop();
        // The stub's dll path comes from assembly metadata keyed MapsServer; First throws if that
        // entry is absent.
        string dll = typeof(Maps).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "MapsServer").Value;
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + Server) { RedirectStandardOutput = true });
        // Output is redirected and read asynchronously into an empty handler, so it is drained and
        // discarded and the child never blocks on a full pipe.
        _server.OutputDataReceived += delegate { };
        _server.BeginOutputReadLine();
        // Sends a geocode request every 100 ms until the stub answers; after more than 150 failed
        // tries, about 15 s, the last exception is rethrown.
        using (HttpClient h = new HttpClient())
            for (int i = 0; ; i++)
                try { h.GetStringAsync(Server + "maps/api/geocode/json?address=97204").Wait(); break; }
                catch { if (i > 150) throw; Thread.Sleep(100); }
        _fake.Start();
        Fake = new Uri("http://127.0.0.1:" + ((IPEndPoint)_fake.LocalEndpoint).Port + "/");
        // Runs on a background thread so it does not keep the test process alive.
        new Thread(Answer) { IsBackground = true }.Start();
        To = Server;
        // Installed last, once both endpoints are ready.
        HttpClient.DefaultProxy = this;
    }

    /// <summary>
    /// Serves one connection at a time. It reads the request line, skips the headers and replies
    /// with Status and Body, except that a request whose first line contains staticmap gets an
    /// empty 500. Each reply closes the connection. When Dispose stops the listener,
    /// AcceptTcpClient throws and the loop returns.
    /// </summary>
    void Answer()
    {
        while (true)
        {
            TcpClient c;
            try { c = _fake.AcceptTcpClient(); } catch { return; }
            using (c)
            {
                NetworkStream s = c.GetStream();
                StreamReader r = new StreamReader(s);
                bool map = r.ReadLine().Contains("staticmap");
                // Skips headers up to the blank line; a null at end of stream also stops the loop.
                while (!string.IsNullOrEmpty(r.ReadLine())) { }
                byte[] body = Encoding.UTF8.GetBytes(map ? "" : Body);
                // Content-Length is the UTF-8 byte count of the body, not its character count.
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + (map ? "500 Server Error" : Status) + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                s.Write(head, 0, head.Length);
                s.Write(body, 0, body.Length);
            }
        }
    }

    public ICredentials Credentials { get; set; }
    /// <summary>
    /// Every destination goes to To, and IsBypassed exempts no host, so even loopback URLs pass
    /// through the proxy.
    /// </summary>
    public Uri GetProxy(Uri destination) { return To; }
    public bool IsBypassed(Uri host) { return false; }

    public void Dispose()
    {
        // Puts a plain proxy back before killing the stub, so later HttpClients are not routed to
        // a dead port.
        HttpClient.DefaultProxy = new WebProxy();
        _server.Kill();
        _fake.Stop();
    }
}

/// <summary>The store locator: near me, by ZIP, and its error paths.</summary>
public class LocatorTests : IClassFixture<Maps>
{
    const string ZipError = "There was a problem converting your ZIP code into a location! Are you sure it's valid?";
    readonly Maps _maps;

    /// <summary>
    /// Resets To for each test, because the fixture is shared and an earlier test may have left it
    /// on Fake.
    /// </summary>
    public LocatorTests(Maps maps) { _maps = maps; maps.To = maps.Server; }

    /// <summary>
    /// Returns the texts of active LocationButtons ordered by descending local y, so index 0 is the
    /// top row.
    /// </summary>
    static string[] Listed()
    {
        return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<LocationButton>()).Where(b => b != null)
            .OrderByDescending(b => b.transform.localPosition.y).Select(b => b.text.text).ToArray();
    }

    /// <summary>
    /// Counter(1, 3, 7) gives "Locations 1-3 of 7" followed by the swipe hint line.
    /// </summary>
    static string Counter(int from, int to, int of) { return "Locations " + from + "-" + to + " of " + of + "\n(Swipe to scroll down)"; }

    [Fact]
    public void NearMeListsStoresWithin25MilesNearestFirstInPagesWithTheMap()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            p.Do("gps 45.5175 -122.6796", "tap Near Me");
            // A Portland fix gives 7 stores labelled A to G, three rows to a page.
            Assert.Equal(Counter(1, 3, 7), Text("Location Counter"));
            string[] list = Listed();
            Assert.Equal(7, list.Length);
            Assert.StartsWith("A: Store #101\n(503) 555-0101\n415 SW Alder St\nPortland, OR 97204", list[0]);
            Assert.StartsWith("B: Store #102", list[1]);
            Assert.StartsWith("C: Store #105", list[2]);
            Assert.StartsWith("G: Store #107", list[6]);
            Assert.False(On("Loading"));
            // The map image has loaded as a 512-pixel-wide texture.
            Assert.Equal(512, One<MapPopup>().mapMaterial.mainTexture.width);
            // Each swipe up moves three rows: 1-3, then 4-6, then 7-7 for the last partial page.
            p.Do("swipe up");
            Assert.Equal(Counter(4, 6, 7), Text("Location Counter"));
            p.Do("swipe up");
            Assert.Equal(Counter(7, 7, 7), Text("Location Counter"));
            p.Do("tap Close");
            // Closing the popup leaves no location buttons active.
            Assert.Empty(Listed());
        }
    }

    [Fact]
    public void NearMeReportsLocationOffFailureTimeoutNoStoresAndKeepsTo25Miles()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            // Paired by index with says: three GPS failure modes, then two fixes with no store in
            // range; waiting 21 s lets the timeout case expire.
            string[] gps = { "off", "fail", "timeout", "25.7663 -80.19", "30.645 -97.7426" };
            string[] says = { "disallowed", "couldn't determine", "Took too long", "couldn't find any", "couldn't find any" };
            for (int i = 0; i < gps.Length; i++)
            {
                p.Do("gps " + gps[i], "tap Near Me", "wait 21");
                Assert.Contains(says[i], Text("Error Text"));
                Assert.False(On("Loading"));
                p.Do("tap Close");
            }
            // 30.645 found nothing, while 30.6161 on the same longitude finds only Store #301,
            // which puts the 25-mile edge between the two.
            p.Do("gps 30.6161 -97.7426", "tap Near Me");
            Assert.False(On("Error"));
            Assert.StartsWith("A: Store #301", Listed().Single());
        }
    }

    [Fact]
    public void ZipIsCheckedThenGeocodedThroughTheMapsService()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            // Four digits, a letter and six digits are each rejected with the Bad ZIP popup.
            foreach (string bad in new[] { "1234", "12a45", "123456" })
            {
                p.Do("tap By ZIP", "type " + bad);
                Assert.True(On("Bad ZIP Popup"));
                p.Do("tap OK");
            }
            // Cancelling the ZIP entry opens no map popup.
            p.Do("tap By ZIP", "cancel");
            Assert.False(On("Map Popup"));
            // 00000 passes the format check, but the stub answers ZERO_RESULTS, which is logged
            // and shown as ZipError.
            string log = p.Do("tap By ZIP", "type 00000");
            Assert.Equal(ZipError, Text("Error Text"));
            Assert.Contains("GEOCODE: invalid status: ZERO_RESULTS", log);
            p.Do("tap Close", "tap By ZIP", "type 80202");
            Assert.Equal(Counter(1, 2, 2), Text("Location Counter"));
            Assert.StartsWith("A: Store #201", Listed()[0]);
            Assert.StartsWith("B: Store #202", Listed()[1]);
            Assert.False(On("Error"));
        }
    }

    [Fact]
    public void UnusableGeocodeAnswersShowTheZipErrorAndAFailedMapKeepsTheList()
    {
        // Each row holds the fake's status line, its body, and the log fragment the game must
        // print. Each body is unusable at a different depth, down to integer lat and lng, which is
        // reported as invalid data types.
        string[][] answers = {
            new[] { "500 Internal Server Error", "", "GEOCODE: www error: 500" },
            new[] { "200 OK", "not json", "invalid JSON" },
            new[] { "200 OK", "{}", "no status field" },
            new[] { "200 OK", "{\"status\":\"OK\",\"results\":{}}", "results not an array" },
            new[] { "200 OK", "{\"status\":\"OK\",\"results\":[]}", "results array empty" },
            new[] { "200 OK", "{\"status\":\"OK\",\"results\":[7]}", "results[0] not an object" },
            new[] { "200 OK", "{\"status\":\"OK\",\"results\":[{\"geometry\":{}}]}", "no results[0].geometry.location.lat/lng" },
            new[] { "200 OK", "{\"status\":\"OK\",\"results\":[{\"geometry\":{\"location\":{\"lat\":45,\"lng\":-122}}}]}", "invalid data types" },
        };
        using (Play p = new Play())
        {
            p.ToLobby();
            // From here on the game's requests reach the fake.
            _maps.To = _maps.Fake;
            foreach (string[] a in answers)
            {
                _maps.Status = a[0];
                _maps.Body = a[1];
                Assert.Contains(a[2], p.Do("tap By ZIP", "type 97204"));
                Assert.Equal(ZipError, Text("Error Text"));
                // An unusable answer lists no stores.
                Assert.Empty(Listed());
                p.Do("tap Close");
            }
            // A valid geocode at the Portland point, while the fake fails the staticmap request
            // with a 500. The error text then covers only the map, and all 7 stores are still
            // listed.
            _maps.Status = "200 OK";
            _maps.Body = "{\"status\":\"OK\",\"results\":[{\"geometry\":{\"location\":{\"lat\":45.5175,\"lng\":-122.6796}}}]}";
            Assert.Contains("MAP: www error: 500", p.Do("tap By ZIP", "type 97204"));
            Assert.StartsWith("Sorry, we couldn't get the map image", Text("Error Text"));
            Assert.Equal(7, Listed().Length);
        }
    }
}
