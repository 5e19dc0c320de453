// Stand-in for the Yandex AppMetrica plug-in: records every event reported, and logs every event and revenue.
using System.Collections.Generic;
using UnityEngine;

public class AppMetrica
{
    private static AppMetrica instance;

    static AppMetrica()
    {
        Engine.Resetting += () => instance = null;
    }

    public static AppMetrica Instance
    {
        get { return instance ?? (instance = new AppMetrica()); }
    }

    /// <summary>Every event reported, in order (Parameters is null for an event sent without them).</summary>
    public readonly List<(string Name, IDictionary<string, object> Parameters)> Events =
        new List<(string, IDictionary<string, object>)>();

    public void ReportEvent(string message)
    {
        ReportEvent(message, null);
    }

    public void ReportEvent(string message, IDictionary<string, object> parameters)
    {
        Events.Add((message, parameters));
        Debug.Log("AppMetrica: event " + message + (parameters == null ? "" : " " + string.Join(", ", parameters)));
    }

    public void ReportRevenue(YandexAppMetricaRevenue revenue)
    {
        Debug.Log("AppMetrica: revenue " + revenue.Price + " " + revenue.Currency);
    }
}

public class YandexAppMetricaRevenue
{
    public double Price;
    public string Currency;
    public YandexAppMetricaReceipt Receipt;

    public YandexAppMetricaRevenue(double price, string currency)
    {
        Price = price;
        Currency = currency;
    }
}

public class YandexAppMetricaReceipt
{
    public string Data;
    public string Signature;
}
