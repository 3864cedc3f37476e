// Stand-in for the maps web service (geocoding and static map images) that the store locator calls: answers
// the absolute URLs a proxy receives (http_proxy=http://127.0.0.1:5080) on /maps/api/geocode/json and /maps/api/staticmap.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

public static class Program
{
    // ZIP -> real coordinates (lat, lng).
    static readonly Dictionary<string, double[]> Zips = new Dictionary<string, double[]>
    {
        { "97204", new[] { 45.5175, -122.6796 } }, // Portland, OR
        { "97123", new[] { 45.5220, -122.9870 } }, // Hillsboro, OR
        { "98660", new[] { 45.6390, -122.6800 } }, // Vancouver, WA
        { "80202", new[] { 39.7530, -104.9980 } }, // Denver, CO
        { "78701", new[] { 30.2711, -97.7437 } },  // Austin, TX
        { "33131", new[] { 25.7663, -80.1900 } },  // Miami, FL (no store near)
    };

    public static void Main(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5080");
        WebApplication app = builder.Build();
        app.MapGet("/maps/api/geocode/json", (HttpContext ctx) =>
        {
            double[] p;
            string zip = ((string)ctx.Request.Query["address"] ?? "").Trim();
            // Only the ZIP codes in Zips are found, by exact match of the trimmed address; any
            // other address gives ZERO_RESULTS, where the real service geocodes it.
            string body = Zips.TryGetValue(zip, out p)
                ? string.Format(CultureInfo.InvariantCulture,
                    "{{\"status\":\"OK\",\"results\":[{{\"geometry\":{{\"location\":{{\"lat\":{0:0.0######},\"lng\":{1:0.0######}}}}}}}]}}", p[0], p[1])
                : "{\"status\":\"ZERO_RESULTS\",\"results\":[]}";
            return Results.Text(body, "application/json");
        });
        // Every request gets a blank white image of the asked size; center, zoom, markers and any
        // key are ignored, where the real service draws a map.
        app.MapGet("/maps/api/staticmap", (HttpContext ctx) =>
        {
            int w = 256, h = 256, scale = 1;
            string[] size = ((string)ctx.Request.Query["size"] ?? "").Split('x');
            // A size without exactly one x keeps 256 by 256, where the real service rejects a
            // request that lacks a size.
            if (size.Length == 2) { int.TryParse(size[0], out w); int.TryParse(size[1], out h); }
            int.TryParse(ctx.Request.Query["scale"], out scale);
            scale = Math.Clamp(scale, 1, 2);
            w = Math.Clamp(w, 1, 640) * scale;
            h = Math.Clamp(h, 1, 640) * scale;
            return Results.Bytes(Png(w, h), "image/png");
        });
        app.Run();
    }

    // A blank (white) 8-bit RGB PNG of w x h pixels.
    static byte[] Png(int w, int h)
    {
        MemoryStream raw = new MemoryStream();
        using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
        {
            byte[] row = new byte[1 + w * 3];
            for (int i = 1; i < row.Length; i++) row[i] = 255;
            for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
        }
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
        byte[] ihdr = new byte[13];
        Be(ihdr, 0, w); Be(ihdr, 4, h);
        ihdr[8] = 8; ihdr[9] = 2; // bit depth 8, colour type RGB
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", raw.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] b = new byte[12 + data.Length];
        Be(b, 0, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
        Array.Copy(data, 0, b, 8, data.Length);
        Be(b, 8 + data.Length, (int)Crc(b, 4, 4 + data.Length));
        s.Write(b, 0, b.Length);
    }

    static void Be(byte[] b, int o, int v)
    {
        b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
    }

    static uint[] _crcTable;

    // CRC-32 (ISO-HDLC polynomial, as PNG uses) over b[o..o+n).
    static uint Crc(byte[] b, int o, int n)
    {
        if (_crcTable == null)
        {
            _crcTable = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                _crcTable[i] = c;
            }
        }
        uint crc = 0xFFFFFFFFu;
        for (int i = o; i < o + n; i++) crc = _crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
        return crc ^ 0xFFFFFFFFu;
    }
}
