// Stand-in for the Tenjin attribution SDK: takes opt-in/out, connects and reports transactions, MiniJson hands on to System.Text.Json, prints one line per call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public static class Tenjin
{
    private static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    public static BaseTenjin getInstance(string apiKey)
    {
        string key = apiKey ?? string.Empty;
        if (!instances.TryGetValue(key, out BaseTenjin instance))
        {
            instance = new BaseTenjin();
            instances[key] = instance;
        }
        return instance;
    }
}

public sealed class BaseTenjin
{
    internal BaseTenjin()
    {
    }

    public void OptIn()
    {
        Console.WriteLine("[tenjin] opt in");
    }

    public void OptOut()
    {
        Console.WriteLine("[tenjin] opt out");
    }

    public void Connect()
    {
        Console.WriteLine("[tenjin] connect");
    }

    /// <summary>
    /// The transactionId, receipt and signature are ignored here, whereas the real SDK sends them
    /// with the transaction for receipt validation.
    /// </summary>
    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        Console.WriteLine($"[tenjin] transaction {productId} {currencyCode} {quantity.ToString(CultureInfo.InvariantCulture)} x {unitPrice.ToString(CultureInfo.InvariantCulture)}");
    }
}

public static class MiniJson
{
    public static object JsonDecode(string json)
    {
        if (json == null)
        {
            return null;
        }

        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToObject(document.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object ToObject(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> map = new Dictionary<string, object>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    map[property.Name] = ToObject(property.Value);
                }
                return map;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(ToObject(item));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                if (element.TryGetInt64(out long whole))
                {
                    return whole;
                }
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
