// Stand-in for the LitJson copy inside the Best HTTP asset (BestHTTP.JSON.LitJson): hands on to the
// LitJson NuGet package. JsonData is the package's JsonData; ToObject() builds its tree from this
// JsonData so that each node can be taken as one.
namespace BestHTTP.JSON.LitJson
{
    public class JsonData : global::LitJson.JsonData { }

    public static class JsonMapper
    {
        public static string ToJson(object obj) => global::LitJson.JsonMapper.ToJson(obj);
        public static T ToObject<T>(string json) => global::LitJson.JsonMapper.ToObject<T>(json);
        public static JsonData ToObject(string json) => (JsonData)global::LitJson.JsonMapper.ToWrapper(() => new JsonData(), json);
    }
}
