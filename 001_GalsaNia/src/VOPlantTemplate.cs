/*
 * Serializable plant template. PlantGrowthModule multiplies grow_duration by 60, which treats it
 * as minutes. The nullable product_id allows a template with no product.
 */
using System;
using GalsaNia.Quatatia.ValueObjects;

[System.Serializable]
[Newtonsoft.Json.JsonObject]
public class VOPlantTemplate : VOParkObjectTemplate
{
    public int grow_duration;
    public int? product_id;
    public int product_quantity;

    public int product_duration;
    public string plant_type;
    public int max_productions;
    public int water_xp;
    public int water_speedup;
    public int water_interval;
    public int harvest_xp;
}
