/*
 * Maps a dial-pad character to its DTMFDigit value: '0' to '9', '*' and '#'. Any other character,
 * including letters and spaces, falls back to DTMFDigit.zero.
 */
using System.Runtime.InteropServices;

namespace welvorix.core;

public class DTMFUtils
{
    public static DTMFDigit ConvertDTMFEnum(char digit) => digit switch
    {
        '0' => DTMFDigit.zero,
        '1' => DTMFDigit.one,
        '2' => DTMFDigit.two,
        '3' => DTMFDigit.three,
        '4' => DTMFDigit.four,
        '5' => DTMFDigit.five,
        '6' => DTMFDigit.six,
        '7' => DTMFDigit.seven,
        '8' => DTMFDigit.eight,
        '9' => DTMFDigit.nine,
        '*' => DTMFDigit.star,
        '#' => DTMFDigit.hash,
        _ => DTMFDigit.zero,
    };
}
