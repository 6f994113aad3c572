/*
 * Plain data holder with an integer id and a string name.
 */
namespace MelveVo.Plugin.Misc.MetaTagManager.Domain;

public class JueryAnswer
{
    public int id { get; set; }
    public string name { get; set; }
}
