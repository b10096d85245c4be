// Stand-in for the outside web services the app calls by their own addresses (Google's Places
// autocomplete/details and Geocoding APIs, and the AI pouring-time function). On this machine the
// app sends those requests here with the same path and query (HttpServiceManager); the answers
// come in the services' JSON shapes, from the places of the seed ("Places") and from the input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using static CloudServer.Http;

namespace CloudServer
{
    public static class OutsideServices
    {
        public static void Map(WebApplication app)
        {
            // The places whose name or address holds the typed text.
            app.MapGet("/maps/api/place/autocomplete/json", (HttpRequest req) => Handle(req, Need.None, c =>
            {
                var found = Matching(req.Query["input"]).Select(p => new { description = (string)p["address"], place_id = (string)p["place_id"] }).ToList();
                return Json(new { predictions = found, status = found.Count > 0 ? "OK" : "ZERO_RESULTS" });
            }));

            app.MapGet("/maps/api/place/details/json", (HttpRequest req) => Handle(req, Need.None, c =>
            {
                var place = Store.S.Places.FirstOrDefault(p => (string)p["place_id"] == req.Query["place_id"]);
                return place == null ? Json(new { status = "NOT_FOUND" }) : Json(new { result = Result(place), status = "OK" });
            }));

            // latlng: the seeded place nearest to the position; address: the places matching it.
            app.MapGet("/maps/api/geocode/json", (HttpRequest req) => Handle(req, Need.None, c =>
            {
                IEnumerable<JObject> places;
                string latlng = req.Query["latlng"];
                if (!string.IsNullOrEmpty(latlng))
                {
                    var parts = latlng.Split(',').Select(v => double.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToArray();
                    places = Store.S.Places.OrderBy(p => Math.Pow((double)p["lat"] - parts[0], 2) + Math.Pow((double)p["lng"] - parts[1], 2)).Take(1);
                }
                else
                {
                    places = Matching(req.Query["address"]);
                }
                var results = places.Select(Result).ToList();
                return Json(new { results, status = results.Count > 0 ? "OK" : "ZERO_RESULTS" });
            }));

            // Body {"data": readings}, as a JSON array or as the app sends it, one comma-separated
            // string. Answers the index of the pour: the first reading from which the next three
            // readings each rise and end at least 1 degree above it (the start of the hydration
            // rise after a flat start), or "10000" when the series has no such rise.
            app.MapPost("/api/ai-function", (HttpRequest req) => Handle(req, Need.None, c =>
            {
                var data = JObject.Parse(c.Body)["data"];
                var values = (data.Type == JTokenType.Array ? data.Select(v => (string)v) : ((string)data).Split(','))
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToList();
                for (int i = 0; i + 3 < values.Count; i++)
                {
                    if (values[i + 1] > values[i] && values[i + 2] > values[i + 1] && values[i + 3] > values[i + 2] && values[i + 3] - values[i] >= 1)
                    {
                        return Results.Text(i.ToString(CultureInfo.InvariantCulture));
                    }
                }
                return Results.Text("10000");
            }));
        }

        static IEnumerable<JObject> Matching(string text) =>
            string.IsNullOrWhiteSpace(text) ? Enumerable.Empty<JObject>() : Store.S.Places.Where(p =>
                ((string)p["name"]).Contains(text.Trim(), StringComparison.OrdinalIgnoreCase) || ((string)p["address"]).Contains(text.Trim(), StringComparison.OrdinalIgnoreCase));

        static object Result(JObject place) => new
        {
            place_id = (string)place["place_id"],
            name = (string)place["name"],
            formatted_address = (string)place["address"],
            geometry = new { location = new { lat = (double)place["lat"], lng = (double)place["lng"] } }
        };
    }
}
