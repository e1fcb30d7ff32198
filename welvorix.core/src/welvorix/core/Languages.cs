/*
 * Names UI languages as string constants, each value identical to its constant name.
 */
namespace WelvoRix.Core;

public class Languages
{
    public const string English = "English";
    public const string Russian = "Russian";
    public const string Spanish = "Spanish";
    public const string Turkish = "Turkish";
    public const string French = "French";
    public const string German = "German";
    public const string Korean = "Korean";
    /// <summary>
    /// Compound names such as BrazilianPortuguese, ChineseTraditional and ChineseSimplified are
    /// written as single words without spaces, so any comparison against these values must use the
    /// same unspaced form.
    /// </summary>
    public const string BrazilianPortuguese = "BrazilianPortuguese";
    public const string Arabic = "Arabic";
    public const string Japanese = "Japanese";
    public const string Polish = "Polish";
    public const string Malay = "Malay";
    public const string ChineseTraditional = "ChineseTraditional";
    public const string ChineseSimplified = "ChineseSimplified";
    public const string Italian = "Italian";
}
