/*
 * Checks the SD-card line helpers. ayDataFromLine accepts a seven-field semicolon line.
 * ayDataCharToLines turns commas into CRLF breaks for a string or for each list item.
 * ayDataCharFromReturn turns CRLF back into semicolons. Null input to either string form gives an
 * empty string.
 */
using System.Collections.Generic;
using EVDARIA.Zalvoto.Protocal.RalleVex.dt6650;
using Xunit;

public class DataAnalyze_SDCardTests
{
    private readonly DataAnalyze_SDCard analyze = new DataAnalyze_SDCard();

    [Fact]
    public void AyDataFromLineTakesOnlySevenFieldLines()
    {
        Assert.Equal(new[] { "1", "EARTH", "", "12.34Ω.,0.50mA", "Beep,", "Valid", "x" },
            analyze.ayDataFromLine("1;EARTH;;12.34Ω.,0.50mA;Beep,;Valid;x"));
        // The trailing semicolon adds an eighth, empty field, so the whole line is rejected rather
        // than trimmed.
        Assert.Empty(analyze.ayDataFromLine("1;EARTH;;12.34Ω.,0.50mA;Beep,;Valid;x;"));
    }

    [Fact]
    public void ConvertsBetweenCommaLineBreakAndSemicolonForms()
    {
        Assert.Equal(new List<string> { "a\r\nb", "c" }, analyze.ayDataCharToLines(new List<string> { "a,b", "c" }));
        Assert.Equal("12.34Ω.\r\n0.50mA", analyze.ayDataCharToLines("12.34Ω.,0.50mA"));
        Assert.Equal("", analyze.ayDataCharToLines((string)null));
        // Only the CRLF pair becomes a semicolon; the bare LF at the end is kept.
        Assert.Equal("12.34Ω.;0.50mA\n", analyze.ayDataCharFromReturn("12.34Ω.\r\n0.50mA\n"));
        Assert.Equal("", analyze.ayDataCharFromReturn(null));
    }
}
