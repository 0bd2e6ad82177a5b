/*
 * Panel contract: a read-only button title and a settable Tag object.
 */
namespace App.ITP.Common.IllustrationMenuMode
{
    public interface IIllustrationMenuPanel
    {
        string ButtonTitle { get; }

        object Tag { get; set; }
    }
}
