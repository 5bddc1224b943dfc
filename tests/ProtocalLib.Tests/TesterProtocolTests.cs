/*
 * Builds synthetic 34-byte tester frames, feeds them to TesterProtocol.iniFromBytes and checks the
 * decoded return6650data: readings, units, flags and the texts for function, parameters, results,
 * status and test result. Most tests use a fresh protocol. The RCD auto tests and the refusal test
 * reuse one instance, so the tests depend on state carried between frames. Disabling parallel runs
 * keeps the static state of one test from mixing with another's.
 */
using Xunit;
using Zalvoto.ProtocalLib;

// TesterProtocol keeps the RCD auto table and the last function in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TesterProtocolTests
{
    // A 34-byte frame with type byte 0x1E, the 0x55 0xAA marker, the function code and the sum
    // of bytes 1-31 in bytes 32-33; each (index, value) pair sets data[index], byte index + 3.
    private static byte[] Frame(int function, params (int Index, int Value)[] data)
    {
        // Bytes 0-1 stay zero, byte 2 is the type, data[0..28] fill bytes 3-31 and bytes 32-33
        // hold the checksum.
        byte[] frame = new byte[34];
        frame[2] = 0x1E;
        frame[3 + 5] = 0x55;
        frame[3 + 6] = 0xAA;
        frame[3 + 7] = (byte)function;
        // Pairs are applied after the fixed bytes, so a pair can overwrite the marker or function
        // code; the byte cast keeps only the low 8 bits.
        foreach (var (index, value) in data)
            frame[3 + index] = (byte)value;
        // Byte 0 is left out of the sum. Byte 2, the type byte, is included in it.
        int sum = 0;
        for (int i = 1; i < 32; i++)
            sum += frame[i];
        // At most 31 × 255 = 7905, so the low and high bytes hold the whole sum, low byte first.
        frame[32] = (byte)sum;
        frame[33] = (byte)(sum >> 8);
        return frame;
    }

    private static TesterProtocol.return6650datas Decode(TesterProtocol protocol, byte[] frame)
    {
        // Fails the test if the frame is refused; otherwise the decoded data is returned.
        Assert.True(protocol.iniFromBytes(frame));
        return protocol.return6650data;
    }

    /// <summary>
    /// data[1] selects the trip current, data[9] holds the time and data[11] is 0x10 with the step
    /// number. For example, step 3 puts 103 in data[9], which the tests read as 10.3ms in strRCD3.
    /// </summary>
    private static byte[] AutoStep(int step, int tripCurrent) =>
        Frame(TesterProtocol.RCD, (1, tripCurrent), (9, 100 + step), (11, 0x10 | step));

    [Fact]
    public void DecodesEarthFrame()
    {
        var data = Decode(new TesterProtocol(), Frame(TesterProtocol.EARTH,
            (3, 0x31), (4, 0x31), (9, 0xD2), (10, 0x04), (11, 0x02), (12, 50), (14, 0x02), (21, 0x0A)));

        // data[9..10] is little-endian 0x04D2 = 1234, and attribute data[11] = 0x02 gives two
        // decimals, so 12.34. data[12] = 50 with data[14] = 0x02 gives 0.50mA.
        Assert.Equal(12.34, data.ValData1.ValD1, 10);
        Assert.Equal("Ω", data.ValData1.strUnitD1);
        Assert.Equal(0.5, data.ValData2.ValD1, 10);
        Assert.Equal("mA", data.ValData2.strUnitD1);
        Assert.Equal(1, data.bCalFlag);
        Assert.Equal(1, data.bTestFlag);
        Assert.Equal("EARTH", data.strfunction);
        Assert.Equal("", data.strparameters);
        Assert.Equal("12.34Ω.,0.50mA", data.strresults);
        Assert.Equal("Beep,Hold,", data.strstatus);
        Assert.Equal("Test Result=Valid", data.strtestresult);
    }

    [Fact]
    public void DecodesInsulationFrame()
    {
        var data = Decode(new TesterProtocol(), Frame(TesterProtocol.INSULATION,
            (0, 2), (1, 1), (2, 1), (3, 3), (9, 0xD2), (10, 0x04), (11, 0x01), (12, 0xFE), (13, 0x01)));

        // 1234 with attribute 0x01 gives one decimal, 123.4. data[12..13] = 0x01FE = 510 gives
        // 510V.
        Assert.Equal(123.4, data.ValData1.ValD1, 10);
        Assert.Equal("INSULATION", data.strfunction);
        Assert.Equal("Terminal voltage=500,Beeper=ON,Lock=ON,Reference=1.0MΩ", data.strparameters);
        Assert.Equal("123.4MΩ.,510V", data.strresults);
        Assert.Equal("", data.strstatus);
    }

    [Fact]
    public void DecodesLowOhmFrame()
    {
        var data = Decode(new TesterProtocol(), Frame(TesterProtocol.LOW_OHM,
            (0, 1), (1, 1), (3, 1), (9, 0x23), (10, 0x01), (11, 0x02), (12, 200), (14, 0x01)));

        Assert.Equal("LOW OHM", data.strfunction);
        Assert.Equal("Continuity=1.0Ω,Beeper=ON,ZERO=PIC_CLRZERO", data.strparameters);
        // 0x0123 = 291 with two decimals gives 2.91Ω. 200 with one decimal gives 20.0mA.
        Assert.Equal("2.91Ω.,20.0mA", data.strresults);
    }

    [Fact]
    public void DecodesVoltagePhaseFrame()
    {
        var data = Decode(new TesterProtocol(), Frame(TesterProtocol.VOLTAGE,
            (0, 3), (11, 0x30), (12, 0xF4), (13, 0x01), (14, 0x01), (15, 230), (21, 0x09), (24, 3), (26, 229)));

        Assert.Equal("VOLTAGE/Phase,Phase", data.strfunction);
        Assert.Equal("V/Phase=Phase", data.strparameters);
        // data[12..13] = 0x01F4 = 500 with data[14] = 1 gives 50.0HZ. L-PE comes from data[15],
        // N-PE from data[24] and L-N from data[26].
        Assert.Equal("1.2.3", data.strUnit1);
        Assert.Equal(230, data.LpeValue);
        Assert.Equal(3, data.NpeValue);
        Assert.Equal(229, data.LnValue);
        Assert.Equal("01.2.3.,50.0HZ.,L-PE=230V.,N-PE=3V.,L-N=229V", data.strresults);
    }

    [Fact]
    public void DecodesLoopPfcAndPscFrames()
    {
        var protocol = new TesterProtocol();
        var pfc = Decode(protocol, Frame(TesterProtocol.LOOP_PFC, (0, 0), (1, 1),
            (9, 0x23), (10, 0x01), (11, 0x02), (12, 79), (15, 230), (18, 50), (21, 0x09), (24, 1), (26, 229)));

        Assert.Equal("LOOP/PFC", pfc.strfunction);
        Assert.Equal("Loop/PFC=L-PE,PFC,Current=Hi Amp,ZERO=NG", pfc.strparameters);
        // The current 79 comes from data[12], and UL 50 comes from data[18].
        Assert.Equal("2.91Ω.,79A.,L-PE=230V.,N-PE=1V.,L-N=229V.,UL=50 V", pfc.strresults);

        // Changing data[0] from 0 to 1 gives L-N,PSC and drops the Current entry. data[3] = 1
        // turns ZERO=NG into OK.
        var psc = Decode(protocol, Frame(TesterProtocol.LOOP_PFC, (0, 1), (3, 1), (18, 50)));
        Assert.Equal("Loop/PFC=L-N,PSC,ZERO=OK", psc.strparameters);
        Assert.Equal("UL:50 V", psc.strUL);
    }

    [Fact]
    public void DecodesRcdSingleTestFrame()
    {
        var data = Decode(new TesterProtocol(), Frame(TesterProtocol.RCD,
            (0, 2), (1, 1), (2, 2), (9, 23), (12, 12), (14, 0x30), (18, 50)));

        Assert.Equal("RCD,X1", data.strfunction);
        Assert.Equal("Trip current=100mA,Type Of RCD=DC G", data.strparameters);
        // data[15], data[24] and data[26] are left zero here, and the three voltages print as
        // ---V.
        Assert.Equal("Phase=0°.,23ms.,L-PE=---V.,N-PE=---V.,L-N=---V.,UF=12 V.,UL=50 V", data.strresults);
    }

    [Fact]
    public void RcdAutoStepsBuildTheSixLineTable()
    {
        var protocol = new TesterProtocol();
        var data = Decode(protocol, AutoStep(1, 0));
        // After only one step, rows not yet measured show ---ms.
        Assert.Equal("x1/2  180° : ---ms", data.strRCD2);
        for (int step = 2; step <= 6; step++)
            data = Decode(protocol, AutoStep(step, 0));

        Assert.Equal("RCD,Auto", data.strfunction);
        Assert.Equal("x1/2  0° : 10.1ms", data.strRCD1);
        Assert.Equal("x1/2  180° : 10.2ms", data.strRCD2);
        Assert.Equal("x1     0° : 10.3ms", data.strRCD3);
        Assert.Equal("x1     180° : 10.4ms", data.strRCD4);
        Assert.Equal("x5      0° : 10.5ms", data.strRCD5);
        Assert.Equal("x5      180° : 10.6ms", data.strRCD6);
        // The results text joins the rows with " = " instead of the " : " used by the strRCD
        // lines.
        Assert.StartsWith("x1/2  0° = 10.1ms.,x1/2  180° = 10.2ms.,", data.strresults);
    }

    [Fact]
    public void RefusesFrameWithOtherTypeByteOrWrongChecksum()
    {
        var protocol = new TesterProtocol();
        byte[] frame = Frame(TesterProtocol.EARTH, (9, 0xD2), (10, 0x04), (11, 0x02));
        var before = Decode(protocol, frame);
        // One payload byte changes without a new checksum, so the frame is refused.
        frame[3 + 9] = 0xD3;

        Assert.False(protocol.iniFromBytes(frame));
        // A refused frame leaves the previously decoded data in place.
        Assert.Equal(before, protocol.return6650data);
        frame[3 + 9] = 0xD2;
        frame[2] = 0x1F;
        Assert.False(protocol.iniFromBytes(frame));
        Assert.Equal(before, protocol.return6650data);
    }

    [Fact]
    public void MarksNoDataAndOverloadReadings()
    {
        var data = Decode(new TesterProtocol(), Frame(TesterProtocol.EARTH, (9, 5), (22, 0x01 | 0x20)));

        // data[22] carries both flags, 0x01 and 0x20. Whatever data[9] holds, the two readings
        // become 5000002 and 5000001 and print as OL and ----.
        Assert.Equal(5000002, data.ValData1.ValD1);
        Assert.Equal(5000001, data.ValData2.ValD1);
        Assert.Equal("OLΩ.,----mA", data.strresults);
    }

    [Fact]
    public void ReportsInvalidAndTestingResults()
    {
        var protocol = new TesterProtocol();
        // data[23] = 0x04 gives Invalid and 0x06 gives Testing. The zero left in the EARTH frame
        // above gives Valid.
        Assert.Equal("Test Result=Invalid", Decode(protocol, Frame(TesterProtocol.EARTH, (23, 0x04))).strtestresult);
        Assert.Equal("Testing", Decode(protocol, Frame(TesterProtocol.EARTH, (23, 0x06))).strtestresult);
    }

    [Fact]
    public void InsulationUnitBitsSelectGigaohm()
    {
        // Attribute 0x12 keeps two decimals from the low nibble, and its 0x10 bit selects GΩ where
        // 0x01 gave MΩ.
        var data = Decode(new TesterProtocol(), Frame(TesterProtocol.INSULATION, (9, 0xD2), (10, 0x04), (11, 0x12)));

        Assert.Equal("GΩ", data.ValData1.strUnitD1);
        Assert.StartsWith("12.34GΩ.,", data.strresults);
    }

    [Fact]
    public void RcdAutoTableResetsWhenTripCurrentChanges()
    {
        var protocol = new TesterProtocol();
        for (int step = 1; step <= 3; step++)
            Decode(protocol, AutoStep(step, 0));
        // Changing data[1] from 0 to 1 at step 4 clears rows 1-3 and fills only row 4.
        var data = Decode(protocol, AutoStep(4, 1));

        Assert.Equal("x1/2  0° : ---ms", data.strRCD1);
        Assert.Equal("x1     0° : ---ms", data.strRCD3);
        Assert.Equal("x1     180° : 10.4ms", data.strRCD4);
    }

    [Fact]
    public void RcdAutoTableBlanksX5LinesForOtherTripCurrents()
    {
        // With trip current 2, the x5 rows are empty strings while row 1 is still filled.
        var data = Decode(new TesterProtocol(), AutoStep(1, 2));

        Assert.Equal("x1/2  0° : 10.1ms", data.strRCD1);
        Assert.Equal("", data.strRCD5);
        Assert.Equal("", data.strRCD6);
    }

    [Fact]
    public void RcdFrameReportsItsOwnLpeAndScalesUfWithItsOwnPoint()
    {
        // Trip time 23.5 ms (one decimal), UF 12 V (none), L-PE 230 V, N-PE 2 V, L-N 229 V, UL 50 V.
        var data = Decode(new TesterProtocol(), System.Convert.FromHexString(
            "00001E020000010055AA3600EB00100C0030E600003200000900000200E500009504"));

        Assert.Equal(230, data.LpeValue);
        Assert.Equal(12, data.UfValue);
        Assert.Equal("Phase=180°.,23.5ms.,L-PE=230V.,N-PE=2V.,L-N=229V.,UF=12 V.,UL=50 V", data.strresults);
    }

    [Fact]
    public void ReadingTextsHaveTheDecimalsOfTheAttributeByte()
    {
        var protocol = new TesterProtocol();
        // 7 with two decimals is padded to 0.07.
        Assert.Equal("0.07Ω.,0.50mA", Decode(protocol, Frame(TesterProtocol.EARTH, (9, 7), (11, 2), (12, 50), (14, 2))).strresults);
        // 0x1234 = 4660. Attribute 0x82 adds a minus sign and two decimals, so -46.60. The second
        // reading has data[14] unset, so it has no decimals and prints as 4660mA.
        Assert.Equal("-46.60Ω.,4660mA", Decode(protocol, Frame(TesterProtocol.EARTH,
            (9, 0x34), (10, 0x12), (11, 0x82), (12, 0x34), (13, 0x12))).strresults);
    }
}
