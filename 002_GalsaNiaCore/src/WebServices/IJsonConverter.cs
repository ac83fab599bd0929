namespace GalsaNia.Core.WebServices
{
    public interface IJsonConverter
    {
        string SerializeObject(object value);

        T DeserializeObject<T>(string json);

        /// <summary>
        /// Writes the json's values into target. With replace, collections in target are replaced
        /// by the json's; otherwise the json's items are added to them.
        /// </summary>
        void PopulateObject(object target, string json, bool replace = false);
    }
}
