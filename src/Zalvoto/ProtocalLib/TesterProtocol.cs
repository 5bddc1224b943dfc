/*
 * Decodes status frames from a multi-function electrical safety tester, turning each buffer of at
 * least 34 bytes into numeric readings, flags, and the display, parameter, status and record
 * strings that callers read from return6650data. iniFromBytes does the whole job in one pass. It
 * checks the frame type byte and the additive checksum, copies the 30-byte payload, and decodes
 * readings by the function code in payload byte 7. It then builds text from whatever the struct
 * now holds. byteFormat scales and formats every reading, and getStringValue renders the three
 * supply voltages. Decoding keeps state: return6650data persists between calls, and static fields
 * shared by all instances remember the last function and the six rows of a running RCD auto
 * sequence, so frames must be fed in arrival order.
 */
using System;

namespace Zalvoto.ProtocalLib
{
    /// <summary>
    /// DT6650安规六合一协议解析库
    /// </summary>
    public class TesterProtocol
    {
        //---常量定义 -----------------------------------------------------

        //DT6650结构体定义

        //测量数值
        public struct ValData
        {
            /// <summary>
            /// Scaled reading with its sign applied. It is replaced by 5000001 when NoData is set,
            /// or by 5000002 when only OlData is set, so numeric consumers must test for these two
            /// values before using it.
            /// </summary>
            public double ValD1;//测量值	
           /// <summary>
           /// Reading text in the en-US culture with pointPosD1 decimals. Only the RCD branch
           /// rewrites it to "---" or "OL" for flagged readings. The other branches keep the
           /// numeric text and let strValue1/strValue2 carry the marker.
           /// </summary>
           public string strValD1;//字符串测量值	
            /// <summary>
            /// Count of decimal places, taken from the low nibble of the reading's flag byte (only
            /// bit 4 for the first RCD reading). The raw integer was divided by ten this many
            /// times.
            /// </summary>
            public byte pointPosD1;//数值的小数点位置	
           public string strUnitD1;//数值单位	
            /// <summary>
            /// 1 when this reading's bit in the high nibble of payload byte 22 is set. Some unit
            /// codes also force it to 1 after that byte is read.
            /// </summary>
            public byte NoData;//无效数据标识	
            /// <summary>
            /// 1 when this reading's bit in the low nibble of payload byte 22 is set. When both
            /// flags are set, NoData takes the numeric sentinel and OlData takes the display text.
            /// </summary>
            public byte OlData;//溢出数据标识	
            /// <summary>
            /// Set when the VOLTAGE unit code is 0, or from bit 7 of the flag byte in LOOP_PFC and
            /// RCD. Text building then prefixes "&lt;" for VOLTAGE and "&gt;" for the other
            /// functions.
            /// </summary>
            public byte bLess;//小于显示ON，大于显示OFF
        };
        //RCD值
        public struct RCDValue
        {
            /// <summary>
            /// Each slot receives a full struct copy of ValData1 when the RCD auto step with the
            /// matching number arrives. Steps 1 to 6 fill X12At0, X12At180, X1At0, X1At180, X5At0
            /// and X5At180; the X2 pair is never written by a step.
            /// </summary>
            public ValData X12At0;//1/2 X0°
            public ValData X12At180;//1/2 X180°
            public ValData X1At0;//1 X0°
            public ValData X1At180;//1 X180°
           public ValData X2At0;//2 X0°
            public ValData X2At180;//2 X180°
           public ValData X5At0;//5 X0°
            public ValData X5At180;//5 X180
        };
        /// <summary>
        /// Fixed en-US culture used by byteFormat, so reading text always uses a dot as decimal
        /// separator whatever the machine's regional settings.
        /// </summary>
        public static System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

        //测试命令代码
        public const int EARTH = 0x31;//接地阻抗测试 
        /// <summary>
        /// Function codes matched against payload byte 7. EARTH through RCD are consecutive (0x31
        /// to 0x36), which the name lookup relies on when it indexes with iFunction minus EARTH.
        /// The text split relies on it too, using iFunction &lt; RCD to select the two-reading
        /// functions.
        /// </summary>
        public const int INSULATION = 0x32;//绝缘测试	
        public const int LOW_OHM = 0x33;//低阻测试	
        public const int VOLTAGE = 0x34;//电压 / 相序可选测试	
        public const int LOOP_PFC = 0x35;//回路 / PFC电流可选测试	
        public const int RCD = 0x36;//RCD测试	
        public const int RCD_AUTO = 0x37;//RCD AUTO测试

        //主机命令参数对应索引指标
        public const int EARTH_1 = 1;//EARTH	
        public const int INSULA_1 = 2;//insulation	
        public const int LOWOHM_1 = 3;//Lowohm	
        public const int LOOP_1 = 4;//LOOP PFC	
        public const int VOLTAGE_1 = 5;//voltage	
        public const int RCD_1 = 6;//rcd

        /// <summary>
        /// This second set starts at 8 and puts voltage (11) before LOOP PFC (12), the reverse of
        /// the first set's order at 4 and 5.
        /// </summary>
        public const int EARTH_2 = 8;//EARTH	
        public const int INSULA_2 = 9;//insulation	
        public const int LOWOHM_2 = 10;//Lowohm	
        public const int VOLTAGE_2 = 11;//voltage	
        public const int LOOP_2 = 12;//LOOP PFC	
        public const int RCD_2 = 13;//rcd

        public const int RCDAUTO_1 = 14;
        public const int RCDAUTO_2 = 15;
        public const int RCDAUTO_3 = 16;
        public const int RCDAUTO_4 = 17;
        public const int RCDAUTO_5 = 18;
        public const int RCDAUTO_6 = 19;
        public const int RCDAUTO_7 = 20;
        public const int RCDAUTO_8 = 21;

        //主机返回----------------------------
        public static string amosNew1;
        /// <summary>
        /// amosNew1 to amosNew6 hold the six row texts of an RCD auto sequence. They are static, so
        /// they survive between frames and are shared by every instance. Each auto step writes its
        /// own row and resets the later rows to "---".
        /// </summary>
        public static string amosNew2;
        public static string amosNew3;
        public static string amosNew4;
        public static string amosNew5;
        public static string amosNew6;
        /// <summary>
        /// Decoded state of this instance. It is a struct field, so the decoder updates it in
        /// place. Any member a frame does not touch keeps its value from the previous frame.
        /// </summary>
        public return6650datas return6650data;//主机返回的指令

        /*记录上一次的功能*/
        public static int lastFunc = 0x00;
        //上一次RCD子功能
        public static Byte amosiSubFuncF2;

        //开关校验上一次的功能
        public static Boolean amosChangeType = false;

        /// <summary>
        /// Everything iniFromBytes produces: 0/1 flag bytes, the four ValData readings whose
        /// meaning depends on iFunction, the supply voltages, and the composed text for screen and
        /// record.
        /// </summary>
        public struct return6650datas
        {
            public bool bRecord;      //是否存储(存储于指令为原始的进质处理后)
            public byte bWarnFlag;   //警报开启标志
            public byte bCalFlag;    //校零标志
            public byte bBeepFlag;   //蜂鸣开启标志
            public byte bHoldFlag;   //保持开启标志
            public byte bLockFlag;   //锁定开启标志
            public byte bAlarmFlag;	//报警产生标志
            public byte bHighFlag;   //BIT7	辅助测试报警产生标志
            public byte bTestFlag;     //测试进行标志
            /// <summary>
            /// Holds 0, 1 or 2, taken from bits 2 and 1 of payload byte 23, with bit 1 winning. It
            /// indexes the three-entry result text table, so it must stay within 0 to 2.
            /// </summary>
            public byte bTestRet;      //测试结果标志
            /// <summary>
            /// Function code copied from payload byte 7 only when it equals one of the six decoded
            /// codes. It stays 0 until such a frame arrives, and while it is 0 no per-function text
            /// branch runs.
            /// </summary>
            public byte iFunction;     //功能代码
            /// <summary>
            /// Raw payload byte 0, used directly as an index into the per-function name tables. A
            /// value past a table's end raises IndexOutOfRangeException before iniFromBytes can
            /// return.
            /// </summary>
            public byte iSubFunc;      //子功能代码
            /// <summary>
            /// Raw payload byte 1 in LOOP_PFC and RCD. It indexes the current or trip-current
            /// tables, and in RCD a change of it restarts the auto rows.
            /// </summary>
            public byte iSubFuncF2;    //子功能2代码
            public byte iSubFuncF3;    //子功能3代码
            public byte iSubFuncF4;    //子功能4代码

            public ValData ValData1;
            public ValData ValData2;
            public ValData ValData3;
            public ValData ValData4;

            /// <summary>
            /// Filled step by step during RCD auto mode. LOOP_PFC marks the four x1/2 and x1 slots
            /// and the two x5 slots as no data.
            /// </summary>
            public RCDValue RcdValue;  //RCD的子功能测出来的各项参数

            /// <summary>
            /// L-PE, N-PE and L-N are set in VOLTAGE, LOOP_PFC and RCD frames. One of them is the
            /// scaled third reading and the other two are raw unscaled integers from payload bytes
            /// 24 to 27. All three are 5000001 when the routing bits mark none valid.
            /// </summary>
            public double LpeValue;//L-PE电压
            public double NpeValue;//N-PE电压
            public double LnValue;  //L-N电压
            /// <summary>
            /// Copy of the scaled second RCD reading, taken before its no-data substitution.
            /// </summary>
            public double UfValue;  //Uf		
            /// <summary>
            /// Raw payload bytes 18 and 19 as an unsigned little-endian integer, with no scaling,
            /// set in LOOP_PFC and RCD.
            /// </summary>
            public double UlValue;  //Ul

            /// <summary>
            /// Bottom icon selector: 1 for EARTH, 0 for INSULATION and LOW_OHM, and 2 to 6 from
            /// payload bits for VOLTAGE, LOOP_PFC and RCD.
            /// </summary>
            public byte bottompicIndex;//底部图标对应的索引

            //字符结果
            public string strValue1;		//测量值1	
            public string strValue2;		//测量值2	
            public string strUnit1;	//测试项目单位1	
            public string strUnit2;	//测试项目单位2

            public string strF1Name;	//功能1名称	
            public string strF1Value;	//功能1参数
            public string strF2Name;  //功能2名称	
            public string strF2Value;	//功能2参数
            public string strF3Name;	//功能3名称	
            public string strF3Value;	//功能3参数
            public string strF4Name;	//功能4名称	
            public string strF4Value;	//功能4参数
            /// <summary>
            /// The six RCD auto rows, built as label, " : ", value and "ms"; the x5 rows are empty
            /// for trip currents other than 30mA, 100mA and 10mA.
            /// </summary>
            public string strRCD1;
            public string strRCD2;
            public string strRCD3;
            public string strRCD4;
            public string strRCD5;
            public string strRCD6;

            public string strNpe;
            public string strLpe;
            public string strLn;

            public string strUL;
            public string strUF;

            /// <summary>
            /// Function name such as "EARTH", "RCD,Auto" or "VOLTAGE/Phase,Voltage"; it keeps its
            /// old value while iFunction is 0.
            /// </summary>
            public string strfunction;		 //	测试项目名称	
            /// <summary>
            /// Record line whose fields are separated by ".,". For RCD every ":" is turned into
            /// "=", and "Ohm" is replaced by "Ω" for every function.
            /// </summary>
            public string strresults;		 //	测量结果字符串	
            public string strparameters;	 //	功能参数字符串	
            /// <summary>
            /// Status words, each followed by a comma, e.g. "Hold,Warn,"; empty when no flag
            /// applies.
            /// </summary>
            public string strstatus;			//	DT6650状态字符串	
            public string strtestresult;		//	DT6650测试结果	

        };

        /// <summary>
        /// Decodes one device frame into return6650data: raw readings, flags, then display and
        /// record strings. Returns true when the frame type byte matches and bytes 32-33 hold the
        /// sum of bytes 1-31, even if the frame marker check fails, and false otherwise. State from
        /// earlier frames carries over wherever a frame does not overwrite it.
        /// </summary>
        public bool iniFromBytes(Byte[] buffer)//初始化从原始数据
        {
            UInt16 crc;
            int sum;
            Byte[] data = null;
            //工具变量定义
            double doubleVal;
            byte point;             //小数点位置值
            string strPoint = "";
            string str = "";
            byte unitBit;
            //参数中测量所需下来菜单索引变量
            double dVal, dVal1;
            byte bVal;
            string[] strVal1, strVal2, strVal3, strVal4, strVal5, strVal6;
            string strVal;
            //参数中字符或索引以及从属换算变量
            string[] strindex1, strindex3, strindex4;
            string strULRecord;
            string str1, str2, str3, str4, str5, str6;
            string[] names;

                // Byte 2 must be 0x1E, which equals the 30 bytes copied out below. The buffer
                // needs at least 34 bytes, or indexing raises IndexOutOfRangeException; a null
                // buffer raises NullReferenceException.
                if (buffer[2] == 0x1E){
                    //验证数据校验和
                    sum = 0;
    
                    // Additive checksum over buffer bytes 1 to 31. The largest possible sum, 31 *
                    // 255 = 7905, fits the 16-bit field, so no wraparound handling is needed.
                    for (int i = 0; i < 31; i++){
                        sum += buffer[1 + i];
                    }
    
                    // The checksum is stored little-endian, with byte 32 low and byte 33 high.
                    // Example: a sum of 1234 = 0x04D2 expects 0xD2 at byte 32 and 0x04 at byte 33.
                    crc = (UInt16)((buffer[33] << 8) | buffer[32]);
                    // The int sum and the UInt16 field are compared as ints, so any mismatch
                    // rejects the frame before return6650data changes.
                    if (sum != crc){
                        return false;
                    }
    
                    //取数据
                    data = new byte[30];
                    Array.Clear(data, 0, 30);
    
                    // Payload index n is buffer[n + 3]. So the function code data[7] is
                    // buffer[10], and the 0x55, 0xAA marker tested next sits at buffer[8] and
                    // buffer[9]. If the marker does not match, the decode branches are skipped and
                    // the text below is rebuilt from the previous frame's values.
                    Array.Copy(buffer, 3, data, 0, 30);
                    //状态判断
                    if ((data[5] == 0x55) && (data[6] == 0xAA)){
                        // Dispatch on the function code. Each reading occupies three bytes: a
                        // little-endian 16-bit magnitude, then a flag byte. In that flag byte, bit
                        // 7 is the sign unless a branch treats it as the less-than mark, bits 4 to
                        // 6 are a unit code, and bits 0 to 3 are the decimal count.
                        if (data[7] == EARTH){
                            lastFunc = EARTH;
                            // Worked example: magnitude bytes 0x39, 0x30 give 57 + 48 * 256 =
                            // 12345. A flag byte of 0x82 negates that and asks for two decimals,
                            // so byteFormat yields -123.45 and the text "-123.45".
                            doubleVal = data[9] + data[10] * 256;

                            if ((data[11] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            point = (byte)((data[11] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);       

                            return6650data.ValData1.strUnitD1 = "Ω";
                            return6650data.ValData1.ValD1 = doubleVal;
                            return6650data.ValData1.strValD1 = str;
                            return6650data.ValData1.pointPosD1 = point;
                            return6650data.iFunction = EARTH;
                            // In EARTH, payload bytes 3 and 4 are compared with 0x31 for the zero
                            // and test-running flags, while the other branches compare those bytes
                            // with 1.
                            return6650data.bCalFlag = (byte)(data[0x03] == 0x31 ? 0x01 : 0x00);//this is the zero mode
                            return6650data.bTestFlag = (byte)(data[4] == 0x31 ? 0x01 : 0x00);
                            // Flag byte data[21] in this branch: bit 7 warn, bit 3 beep, bit 6
                            // lock, bit 1 hold.
                            return6650data.bWarnFlag = (byte)((data[21] & 0x80)== 0 ? 0 : 1);
                            return6650data.bBeepFlag = (byte)((data[21] & 0x08) == 0 ? 0 : 1);
                            return6650data.bLockFlag = (byte)((data[21] & 0x40) == 0 ? 0 : 1);
                            return6650data.bHoldFlag = (byte)((data[21] & 0x02) == 0 ? 0 : 1);
    
                            // Second reading from payload bytes 12 to 14, shown in mA with the
                            // same sign and decimal rules as the first.
                            doubleVal = data[12] + data[13] * 256;
                            if ((data[14] & 0x80) != 0) {
                                doubleVal = 0-doubleVal;
                            }
                            point = (byte)((data[14] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
    
                            return6650data.ValData2.strUnitD1 = "mA";
                            return6650data.ValData2.ValD1 = doubleVal;
                            return6650data.ValData2.strValD1 = str;
                            return6650data.ValData2.pointPosD1 = point;
                            // Payload byte 22 carries per-reading validity: bits 4 to 7 are the
                            // no-data flags of readings 1 to 4, and bits 0 to 3 are their overload
                            // flags.
                            return6650data.ValData1.NoData = (byte)((data[22] & 0x10) == 0 ? 0 : 1);
                            return6650data.ValData1.OlData = (byte)((data[22] & 0x01) == 0 ? 0 : 1);
                            return6650data.ValData2.NoData = (byte)((data[22] & 0x20) == 0 ? 0 : 1);
                            return6650data.ValData2.OlData = (byte)((data[22] & 0x02) == 0 ? 0 : 1);
                            // Payload byte 23: bit 0 is the alarm. Bit 2 sets result 1 and bit 1
                            // overrides it with 2, so a value of 0x06 gives 2.
                            return6650data.bAlarmFlag = (byte)((data[23] & 0x01) == 0 ? 0 : 1);
                            return6650data.bTestRet = (byte)((data[23] & 0x04) == 0 ? 0 : 1);
    
                            if ((data[23] & 0x02) != 0)
                                return6650data.bTestRet = 0x02;
    
                            // Replace flagged values with sentinels; no-data is tested first, so a
                            // reading flagged both ways gets 5000001. Readings 3 and 4 are not
                            // decoded in this branch, so their checks act on flags left by an
                            // earlier frame.
                            if (return6650data.ValData1.NoData != 0){
                                return6650data.ValData1.ValD1 = 5000001;
                            }else if (return6650data.ValData1.OlData != 0){
                                return6650data.ValData1.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData2.NoData != 0){
                                return6650data.ValData2.ValD1 = 5000001;
                            }else if (return6650data.ValData2.OlData != 0){
                                return6650data.ValData2.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData3.NoData != 0){
                                return6650data.ValData3.ValD1 = 5000001;
                            }else if (return6650data.ValData3.OlData != 0){
                                return6650data.ValData3.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData4.NoData != 0){
                                return6650data.ValData4.ValD1 = 5000001;
                            }else if (return6650data.ValData4.OlData != 0){
                                return6650data.ValData4.ValD1 = 5000002;
                            }
                        }else if (data[7] == INSULATION){
                            // Every non-RCD branch records lastFunc on entry, so the RCD branch
                            // can tell when the function has just changed.
                            lastFunc = INSULATION;
                            doubleVal = data[9] + data[10] * 256;
                            
                            if ((data[11] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
    
                            point = (byte)((data[11] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            // Any of bits 4 to 6 set in the first flag byte selects GΩ, otherwise
                            // MΩ. Example: a flag byte of 0x12 gives GΩ with two decimals.
                            if ((data[11] & 0x70) != 0){
                                return6650data.ValData1.strUnitD1 = "GΩ";
                            }else{
                                return6650data.ValData1.strUnitD1 = "MΩ";
                            }
    
                            return6650data.ValData1.ValD1 = doubleVal;
                            return6650data.ValData1.strValD1 = str;
                            return6650data.ValData1.pointPosD1 = point;
                            return6650data.iFunction = INSULATION;
                            // In INSULATION, payload bytes 0 to 4 are the terminal-voltage index,
                            // beeper, lock, reference index and test-running flag. The text
                            // section later uses the indexes directly into its name tables.
                            return6650data.iSubFunc = data[0x00];
                            return6650data.bBeepFlag = (byte)(data[0x01] == 1 ? 1 : 0);
                            return6650data.bLockFlag = (byte)(data[0x02] == 1 ? 1: 0);
                            return6650data.iSubFuncF4 = data[0x03];
                            return6650data.bTestFlag = (byte)(data[4] == 1 ? 1 : 0);
                            return6650data.bWarnFlag = (byte)((data[21] & 0x80) == 0 ? 0 : 1);
                            // Here the zero flag comes from bit 5 of data[21] rather than from
                            // payload byte 3.
                            return6650data.bCalFlag = (byte)((data[21] & 0x20) == 0 ? 0 : 1);
                            return6650data.bHoldFlag = (byte)((data[21] & 0x02) == 0 ? 0 : 1);
    
                            // Second reading from payload bytes 12 to 14, shown in V.
                            doubleVal = data[12] + data[13] * 256;
                            
                            if ((data[14] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
    
                            point = (byte)((data[14] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            return6650data.ValData2.strUnitD1 = "V";
                            return6650data.ValData2.ValD1 = doubleVal;
                            return6650data.ValData2.strValD1 = str;
                            return6650data.ValData2.pointPosD1 = point;
                            return6650data.ValData1.NoData = (byte)((data[22] & 0x10) == 0 ? 0 : 1);
                            return6650data.ValData1.OlData = (byte)((data[22] & 0x01) == 0 ? 0 : 1);
                            return6650data.ValData2.NoData = (byte)((data[22] & 0x20) == 0 ? 0 : 1);
                            return6650data.ValData2.OlData = (byte)((data[22] & 0x02) == 0 ? 0 : 1);
                            return6650data.bAlarmFlag = (byte)((data[23] & 0x01) == 0 ? 0 : 1);
                            return6650data.bTestRet = (byte)((data[23] & 0x04) == 0 ? 0 : 1);
    
                            if ((data[23] & 0x02) != 0)
                                return6650data.bTestRet = 0x02;
    
                            if (return6650data.ValData1.NoData != 0){
                                return6650data.ValData1.ValD1 = 5000001;
                            }else if (return6650data.ValData1.OlData != 0){
                                return6650data.ValData1.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData2.NoData != 0){
                                return6650data.ValData2.ValD1 = 5000001;
                            }else if (return6650data.ValData2.OlData != 0){
                                return6650data.ValData2.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData3.NoData != 0){
                                return6650data.ValData3.ValD1 = 5000001;
                            }else if (return6650data.ValData3.OlData != 0){
                                return6650data.ValData3.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData4.NoData != 0){
                                return6650data.ValData4.ValD1 = 5000001;
                            }else if (return6650data.ValData4.OlData != 0){
                                return6650data.ValData4.ValD1 = 5000002;
                            }
                        }else if (data[7] == LOW_OHM){
                            lastFunc = LOW_OHM;
                            doubleVal = data[9] + data[10] * 256;

                            if ((data[11] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }

                            point = (byte)((data[11] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);

                            return6650data.ValData1.strUnitD1 = "Ω";
                            return6650data.ValData1.ValD1 = doubleVal;
                            return6650data.ValData1.strValD1 = str;
                            return6650data.ValData1.pointPosD1 = point;
                            return6650data.iFunction = LOW_OHM;
                            // In LOW_OHM, payload byte 0 is the continuity range index for the
                            // name table, and byte 3 is the zero flag that also selects the ZERO
                            // icon text.
                            return6650data.iSubFunc = data[0x00];
                            return6650data.bBeepFlag = (byte)(data[0x01] == 1 ? 1 : 0);//蜂鸣开关】（与主机协议相反）     
                            return6650data.bCalFlag = (byte)(data[0x03] == 1 ? 1 : 0);
                            return6650data.bTestFlag = (byte)(data[0x04] == 1 ? 1 : 0);
                            // 0x15 is the same payload byte as data[21]: bit 7 warn, bit 6 lock,
                            // bit 1 hold.
                            return6650data.bWarnFlag = (byte)((data[0x15] & 0x80) == 0 ? 0 : 1);
                            return6650data.bLockFlag = (byte)((data[0x15] & 0x40) == 0 ? 0 : 1);
                            return6650data.bHoldFlag = (byte)((data[0x15] & 0x02) == 0 ? 0 : 1);

                            // Second reading in mA with the usual sign and decimal rules.
                            doubleVal = data[12] + data[13] * 256;

                            if ((data[14] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            point = (byte)((data[14] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            return6650data.ValData2.strUnitD1 = "mA";
                            return6650data.ValData2.ValD1 = doubleVal;
                            return6650data.ValData2.strValD1 = str;
                            return6650data.ValData2.pointPosD1 = point;

                            return6650data.ValData1.NoData = (byte)((data[22] & 0x10) == 0 ? 0 : 1);
                            return6650data.ValData1.OlData = (byte)((data[22] & 0x01) == 0 ? 0 : 1);
                            return6650data.ValData2.NoData = (byte)((data[22] & 0x20) == 0 ? 0 : 1);
                            return6650data.ValData2.OlData = (byte)((data[22] & 0x02) == 0 ? 0 : 1);
                            return6650data.bAlarmFlag = (byte)((data[23] & 0x01) == 0 ? 0 : 1);
                            return6650data.bTestRet = (byte)((data[23] & 0x04) == 0 ? 0 : 1);
    
                            if ((data[23] & 0x02) != 0)
                                return6650data.bTestRet = 2;
    
                            if (return6650data.ValData1.NoData != 0){
                                return6650data.ValData1.ValD1 = 5000001;
                            }else if (return6650data.ValData1.OlData != 0){
                                return6650data.ValData1.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData2.NoData != 0){
                                return6650data.ValData2.ValD1 = 5000001;
                            }else if (return6650data.ValData2.OlData != 0){
                                return6650data.ValData2.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData3.NoData != 0){
                                return6650data.ValData3.ValD1 = 5000001;
                            }else if (return6650data.ValData3.OlData != 0){
                                return6650data.ValData3.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData4.NoData != 0){
                                return6650data.ValData4.ValD1 = 5000001;
                            }else if (return6650data.ValData4.OlData != 0){
                                return6650data.ValData4.ValD1 = 5000002;
                            }
                        }else if (data[7] == VOLTAGE){
                            lastFunc = VOLTAGE;
                            // VOLTAGE decodes all four readings, so validity is set for each of
                            // them before any value work; unit code 2 of reading 2 can add a
                            // no-data flag later.
                            return6650data.ValData1.NoData = (byte)((data[22] & 0x10) == 0 ? 0 : 1);
                            return6650data.ValData1.OlData = (byte)((data[22] & 0x01) == 0 ? 0 : 1);
                            return6650data.ValData2.NoData = (byte)((data[22] & 0x20) == 0 ? 0 : 1);
                            return6650data.ValData2.OlData = (byte)((data[22] & 0x02) == 0 ? 0 : 1);
                            return6650data.ValData3.NoData = (byte)((data[22] & 0x40) == 0 ? 0 : 1);
                            return6650data.ValData3.OlData = (byte)((data[22] & 0x04) == 0 ? 0 : 1);
                            return6650data.ValData4.NoData = (byte)((data[22] & 0x80) == 0 ? 0 : 1);
                            return6650data.ValData4.OlData = (byte)((data[22] & 0x08) == 0 ? 0 : 1);
                            return6650data.bAlarmFlag = (byte)((data[23] & 0x01) == 0 ? 0 : 1);
                            return6650data.bTestRet = (byte)((data[23] & 0x04) == 0 ? 0 : 1);
    
                            if ((data[23] & 0x02) != 0)
                                return6650data.bTestRet = 2;
    
                            // First reading: the usual signed layout. Its unit code is then read
                            // from bits 4 to 6 of payload byte 11.
                            doubleVal = data[9] + data[10] * 256;
                            if ((data[11] & 0x80) != 0)
                            {
                                doubleVal = 0-doubleVal;
                            }
                            point = (byte)((data[11] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            unitBit = (byte)((data[11] >> 4) & 0x07);
    
                            // Unit code 0 sets bLess, which later adds "<" to the screen text.
                            // Codes 3 and 4 give phase-order text instead of a unit. Codes 5 to 7
                            // leave the unit from a previous frame.
                            return6650data.ValData1.bLess = (byte)(unitBit == 0x00 ? 1 : 0);
                            if (unitBit == 0) {
                                //单位中文检测
                                return6650data.ValData1.strUnitD1 = "V";//电池电压
                            }else if (unitBit == 0x01) {                                    
                                return6650data.ValData1.strUnitD1 = "V";//电源电压非安规模式
                            }else if (unitBit == 0x02){
                                
                                return6650data.ValData1.strUnitD1 = "---";
                            }else if (unitBit == 0x03){                                    
                                return6650data.ValData1.strUnitD1 = "1.2.3";
                            }else if (unitBit == 0x04){
                                
                                return6650data.ValData1.strUnitD1 = "2.1.3";
                            }
                                  
                           
                            return6650data.ValData1.ValD1 = doubleVal;
                            return6650data.ValData1.strValD1 = str;
                            return6650data.ValData1.pointPosD1 = point;
                            return6650data.iFunction = VOLTAGE;
                            return6650data.iSubFunc = data[0x00];
                            return6650data.bBeepFlag = (byte)(data[0x01] == 1 ? 1 : 0);
                            return6650data.bCalFlag = (byte)(data[0x03] == 1 ? 1 : 0);
                            return6650data.bTestFlag = (byte)(data[0x04] == 1 ? 1 : 0);
                            return6650data.bWarnFlag = (byte)((data[0x15] & 0x80) == 0 ? 0 : 1);
                            return6650data.bLockFlag = (byte)((data[0x15] & 0x40) == 0 ? 0 : 1);
                            return6650data.bHoldFlag = (byte)((data[0x15] & 0x02) == 0 ? 0 : 1);
    
                            //频率
                            doubleVal = data[12] + data[13] * 256;
                            // Second reading: signed, with unit code 0 giving HZ, 1 KHZ, 2 forcing
                            // no data even if payload byte 22 was clear, and 3 a blank unit. Codes
                            // 4 to 7 keep the previous unit.
                            if ((data[14] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            point = (byte)((data[14] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            unitBit = (byte)((data[14] >> 4) & 0x07);
    
                            if (unitBit == 0x00){                                    
                                return6650data.ValData2.strUnitD1 = "HZ";
                            }else if (unitBit == 0x01){
                                //10.0单位检测                                    
                                return6650data.ValData2.strUnitD1 = "KHZ";
                            }else if (unitBit == 0x02){
                                return6650data.ValData2.NoData = 0x01;
                                return6650data.ValData2.strUnitD1 = "HZ";
                            }else if (unitBit == 0x03){
                                return6650data.ValData2.strUnitD1 = " ";
                            }
    
                            return6650data.ValData2.ValD1 = doubleVal;
                            return6650data.ValData2.strValD1 = str;
                            return6650data.ValData2.pointPosD1 = point;
    
                            //功能参数
                            doubleVal = data[15] + data[16] * 256;
                            // Third reading from payload bytes 15 to 17, with a blank unit. It
                            // becomes one of the three supply voltages below.
                            if ((data[17] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            point = (byte)((data[17] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            unitBit = (byte)((data[17] >> 4) & 0x07);
                            return6650data.ValData3.strUnitD1 = " ";

                            return6650data.ValData3.ValD1 = doubleVal;
                            return6650data.ValData3.strValD1 = str;
                            return6650data.ValData3.pointPosD1 = point;
                            // The other two supply voltages arrive as plain little-endian integers
                            // at payload bytes 24–25 and 26–27, with no sign or decimal handling.
                            dVal = data[24] + data[25] * 256;
                            dVal1 = data[26] + data[27] * 256;
                            // Bits 0 and 3 of data[21] decide what the third reading is. Both set
                            // makes it L-PE; bit 3 alone makes it N-PE; bit 0 alone or neither
                            // marks all three invalid with 5000001. The copy happens before the
                            // sentinel step below, so a third reading flagged as no data still
                            // passes its scaled value here.
                            if ((data[21] & 0x01) != 0){
                                if ((data[21] & 0x08) != 0){
                                    return6650data.LpeValue = return6650data.ValData3.ValD1;
                                    return6650data.NpeValue = dVal;
                                    return6650data.LnValue = dVal1;
                                }else{
                                    return6650data.LpeValue = 5000001;
                                    return6650data.NpeValue = 5000001;
                                    return6650data.LnValue = 5000001;
                                }                                       
                            }else if ((data[21] & 0x08) != 0){
                                return6650data.NpeValue = return6650data.ValData3.ValD1;
                                return6650data.LpeValue = dVal;
                                return6650data.LnValue = dVal1;
                            }else{
                                return6650data.LpeValue = 5000001;
                                return6650data.NpeValue = 5000001;
                                return6650data.LnValue = 5000001;
                            }

                            // Fourth reading from payload bytes 18 to 20, signed, with a blank
                            // unit.
                            doubleVal = data[18] + data[19] * 256;
                            if ((data[20] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            point = (byte)((data[20] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            return6650data.ValData4.strUnitD1 = " ";
                            return6650data.ValData4.ValD1 = doubleVal;
                            return6650data.ValData4.strValD1 = str;
                            return6650data.ValData4.pointPosD1 = point;
    
                            // Same sentinel substitution as the other branches, here applied to
                            // four readings that this frame has actually decoded.
                            if (return6650data.ValData1.NoData != 0){
                                return6650data.ValData1.ValD1 = 5000001;
                            }else if (return6650data.ValData1.OlData != 0){
                                return6650data.ValData1.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData2.NoData != 0){
                                return6650data.ValData2.ValD1 = 5000001;
                            }else if (return6650data.ValData2.OlData != 0){
                                return6650data.ValData2.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData3.NoData != 0){
                                return6650data.ValData3.ValD1 = 5000001;
                            }else if (return6650data.ValData3.OlData != 0){
                                return6650data.ValData3.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData4.NoData != 0){
                                return6650data.ValData4.ValD1 = 5000001;
                            }else if (return6650data.ValData4.OlData != 0){
                                return6650data.ValData4.ValD1 = 5000002;
                            }

                        } else if (data[7] == LOOP_PFC){
                            lastFunc = LOOP_PFC;
                            // Flag byte data[21] in LOOP_PFC: bit 7 warn, bit 5 zero, bit 6 lock,
                            // bit 1 hold. The zero flag is overwritten further down from payload
                            // byte 3.
                            return6650data.bWarnFlag = (byte)((data[21] & 0x80) == 0 ? 0 : 1);
                            return6650data.bCalFlag = (byte)((data[21] & 0x20) == 0 ? 0 : 1);
                            return6650data.bBeepFlag = (byte)((data[21] & 0x80) == 0 ? 0 : 1);
                            return6650data.bLockFlag = (byte)((data[21] & 0x40) == 0 ? 0 : 1);
                            return6650data.bHoldFlag = (byte)((data[21] & 0x02) == 0 ? 0 : 1);

                            return6650data.ValData1.NoData = (byte)((data[22] & 0x10) == 0 ? 0 : 1);
                            return6650data.ValData1.OlData = (byte)((data[22] & 0x01) == 0 ? 0 : 1);
                            return6650data.ValData2.NoData = (byte)((data[22] & 0x20) == 0 ? 0 : 1);
                            return6650data.ValData2.OlData = (byte)((data[22] & 0x02) == 0 ? 0 : 1);
                            return6650data.ValData3.NoData = (byte)((data[22] & 0x40) == 0 ? 0 : 1);
                            return6650data.ValData3.OlData = (byte)((data[22] & 0x04) == 0 ? 0 : 1);
                            return6650data.ValData4.NoData = (byte)((data[22] & 0x80) == 0 ? 0 : 1);
                            return6650data.ValData4.OlData = (byte)((data[22] & 0x08) == 0 ? 0 : 1);
                            return6650data.bAlarmFlag = (byte)((data[23] & 0x01) == 0 ? 0 : 1);
                            return6650data.bTestRet = (byte)((data[23] & 0x04) == 0 ? 0 : 1);
    
                            if ((data[23] & 0x2) != 0)
                                return6650data.bTestRet = 2;
    
                            //LOOP
                            doubleVal = data[9] + data[10] * 256;
                            // The LOOP_PFC first reading has no sign handling; bit 7 of its flag
                            // byte is the less-than mark instead. Unit code 0 gives Ω, 1 gives mΩ,
                            // 2 gives Ω and forces no data, and 3 to 7 keep the previous unit.
                            return6650data.ValData1.bLess = (byte)(((data[11] >> 7) & 0x01) != 0 ? 1 : 0);
                            unitBit = (byte)((data[11] >> 4) & 0x07);

                            if (unitBit == 0){
                                return6650data.ValData1.strUnitD1 = "Ω";
                            }else if (unitBit == 0x01) {                                    
                                return6650data.ValData1.strUnitD1 = "mΩ";
                            }else if (unitBit == 0x02){
                                return6650data.ValData1.strUnitD1 = "Ω";
                                return6650data.ValData1.NoData = 0x01;
                            }                                  
    
                            // The unit is chosen before scaling. byteFormat only needs the decimal
                            // nibble, so this order does not change the result.
                            point = (byte)((data[11] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
    
                            return6650data.ValData1.ValD1 = doubleVal;
                            return6650data.ValData1.strValD1 = str;
                            return6650data.ValData1.pointPosD1 = point;
                            return6650data.iFunction = LOOP_PFC;
                            return6650data.iSubFunc = data[0x00];
                            // Payload byte 1 indexes the two-entry current table in the text
                            // section, so only 0 and 1 are accepted there.
                            return6650data.iSubFuncF2 = data[0x01];
                            return6650data.bCalFlag = (byte)(data[0x03] == 1 ? 1 : 0);
                            return6650data.bTestFlag = (byte)(data[0x04] == 1 ? 1 : 0);
                            // Second reading: unsigned, with bit 7 as the less-than mark. Unit
                            // codes: 0 A, 1 KA, 2 A with forced no data, 3 blank, 4 Ω.
                            doubleVal = data[12] + data[13] * 256;

                            return6650data.ValData2.bLess = (byte)(((data[14] >> 7) & 0x01) != 0 ? 1 : 0);
                            unitBit = (byte)((data[14] >> 4) & 0x07);
                            if (unitBit == 0){
                                return6650data.ValData2.strUnitD1 = "A";
                            }else if (unitBit == 0x01){
                                
                                return6650data.ValData2.strUnitD1 = "KA";
                            }else if (unitBit == 0x02){
                                return6650data.ValData2.NoData = 0x01;
                                return6650data.ValData2.strUnitD1 = "A";
                            }else if (unitBit == 0x03){
                                return6650data.ValData2.strUnitD1 = "";
                            }else if (unitBit == 0x04){
                                
                                return6650data.ValData2.strUnitD1 = "Ω";
                            }                                  

                            point = (byte)((data[14] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);

                            return6650data.ValData2.ValD1 = doubleVal;
                            return6650data.ValData2.strValD1 = str;
                            return6650data.ValData2.pointPosD1 = point;

                            // Third reading in V, signed; it feeds the supply voltage routing
                            // below.
                            doubleVal = data[15] + data[16] * 256;
                            if ((data[17] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            unitBit = (byte)((data[17] >> 4) & 0x07);

                            return6650data.ValData3.strUnitD1 = "V";
                            point = (byte)((data[17] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);

                            return6650data.ValData3.ValD1 = doubleVal;
                            return6650data.ValData3.strValD1 = str;
                            return6650data.ValData3.pointPosD1 = point;
                            dVal = data[24] + data[25] * 256;
                            dVal1 = data[26] + data[27] * 256;
                            // UL is read as the raw integer of payload bytes 18 and 19, the same
                            // bytes decoded as reading 4 below, but without scaling or sign.
                            // Example: 0xE6, 0x00 gives 230, shown as "UL:230 V" even if the flag
                            // byte asks for decimals.
                            return6650data.UlValue = data[18] + data[19] * 256;
                            // Same L-PE/N-PE/L-N routing on data[21] bits 0 and 3 as in VOLTAGE.
                            if ((data[21] & 0x01) != 0){
                                if ((data[21] & 0x08) != 0){
                                    return6650data.LpeValue = return6650data.ValData3.ValD1;
                                    return6650data.NpeValue = dVal;
                                    return6650data.LnValue = dVal1;
                                }else{
                                    return6650data.LpeValue = 5000001;
                                    return6650data.NpeValue = 5000001;
                                    return6650data.LnValue = 5000001;
                                }                                       
                            }else if ((data[21] & 0x08) != 0){
                                return6650data.NpeValue = return6650data.ValData3.ValD1;
                                return6650data.LpeValue = dVal;
                                return6650data.LnValue = dVal1;
                            }else{
                                return6650data.LpeValue = 5000001;
                                return6650data.NpeValue = 5000001;
                                return6650data.LnValue = 5000001;
                            }

                            doubleVal = data[18] + data[19] * 256;
                            if ((data[20] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            unitBit = (byte)((data[20] >> 4) & 0x07);
                            // Fourth reading from payload bytes 18 to 20, signed and shown in HZ.
                            return6650data.ValData4.strUnitD1 = "HZ";
                            point = (byte)((data[20] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            return6650data.ValData4.ValD1 = doubleVal;
                            return6650data.ValData4.strValD1 = str;
                            return6650data.ValData4.pointPosD1 = point;
    
                            // Entering LOOP_PFC marks the x1/2, x1 and x5 RCD slots as no data
                            // with 5000001. A later RCD auto display shows "----" for those rows
                            // until new steps refill them; the X2 pair is untouched.
                            return6650data.RcdValue.X12At0.NoData = 0x01;
                            return6650data.RcdValue.X12At180.NoData = 0x01;
                            return6650data.RcdValue.X1At0.NoData = 0x01;
                            return6650data.RcdValue.X1At180.NoData = 0x01;
                         
                            return6650data.RcdValue.X5At0.NoData = 0x01;
                            return6650data.RcdValue.X5At180.NoData = 0x01;
    
                            return6650data.RcdValue.X12At0.ValD1 = 5000001;
                            return6650data.RcdValue.X12At180.ValD1 = 5000001;
                            return6650data.RcdValue.X1At0.ValD1 = 5000001;
                            return6650data.RcdValue.X1At180.ValD1 = 5000001;
                         
                            return6650data.RcdValue.X5At0.ValD1 = 5000001;
                            return6650data.RcdValue.X5At180.ValD1 = 5000001;
    
                            // Sentinel substitution for the four decoded readings; ValD1 keeps
                            // 5000001 over 5000002 when both flags are set.
                            if (return6650data.ValData1.NoData != 0){
                                return6650data.ValData1.ValD1 = 5000001;
                            }else if (return6650data.ValData1.OlData != 0){
                                return6650data.ValData1.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData2.NoData != 0){
                                return6650data.ValData2.ValD1 = 5000001;
                            }else if (return6650data.ValData2.OlData != 0){
                                return6650data.ValData2.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData3.NoData != 0){
                                return6650data.ValData3.ValD1 = 5000001;
                            }else if (return6650data.ValData3.OlData != 0){
                                return6650data.ValData3.ValD1 = 5000002;
                            }
    
                            if (return6650data.ValData4.NoData != 0){
                                return6650data.ValData4.ValD1 = 5000001;
                            }else if (return6650data.ValData4.OlData != 0){
                                return6650data.ValData4.ValD1 = 5000002;
                            }
                        } else if (data[7] == RCD){
                            // Flag byte data[21] in RCD: bit 7 warn, bit 5 zero, bit 6 lock, bit 1
                            // hold.
                            return6650data.bWarnFlag = (byte)((data[21] & 0x80) == 0 ? 0 : 1);
                            return6650data.bCalFlag = (byte)((data[21] & 0x20) == 0 ? 0 : 1);
                            return6650data.bBeepFlag = (byte)((data[21] & 0x80) == 0 ? 0 : 1);
                            return6650data.bLockFlag = (byte)((data[21] & 0x40) == 0 ? 0 : 1);
                            return6650data.bHoldFlag = (byte)((data[21] & 0x02) == 0 ? 0 : 1);
    
                            // Validity for all four readings from payload byte 22, before unit
                            // codes can add further no-data flags.
                            return6650data.ValData1.NoData = (byte)((data[22] & 0x10) == 0 ? 0 : 1);
                            return6650data.ValData1.OlData = (byte)((data[22] & 0x01) == 0 ? 0 : 1);
                            return6650data.ValData2.NoData = (byte)((data[22] & 0x20) == 0 ? 0 : 1);
                            return6650data.ValData2.OlData = (byte)((data[22] & 0x02) == 0 ? 0 : 1);
                            return6650data.ValData3.NoData = (byte)((data[22] & 0x40) == 0 ? 0 : 1);
                            return6650data.ValData3.OlData = (byte)((data[22] & 0x04) == 0 ? 0 : 1);
                            return6650data.ValData4.NoData = (byte)((data[22] & 0x80) == 0 ? 0 : 1);
                            return6650data.ValData4.OlData = (byte)((data[22] & 0x08) == 0 ? 0 : 1);
                            return6650data.bAlarmFlag = (byte)((data[23] & 0x01) == 0 ? 0 : 1);
                            return6650data.bTestRet = (byte)((data[23] & 0x04) == 0 ? 0 : 1);
    
                            if ((data[23] & 0x2) != 0)
                                return6650data.bTestRet = 2;
    
                            // First RCD reading: unsigned magnitude. In its flag byte, bit 7 is
                            // the less-than mark, bits 5 and 6 form a two-bit unit code, and bit 4
                            // alone is the decimal count (0 or 1), because bits 0 to 3 carry the
                            // auto step number read further down.
                            doubleVal = data[9] + data[10] * 256;
                            return6650data.ValData1.bLess = (byte)(((data[11] >> 7) & 0x01) != 0 ? 1 : 0);
                            unitBit = (byte)((data[11] >> 5) & 0x03);
                            Console.WriteLine("unitBit 的单位数值为：{0}", unitBit);

                            // Codes 0 and 1 give mA. Code 2 forces no data and clears the overload
                            // flag, so the no-data text wins. Code 3 keeps the previous unit.
                            if ((unitBit == 0) || (unitBit == 1)){
                                //单位检测
                                return6650data.ValData1.strUnitD1 = "mA";//mA
                            }else if (unitBit == 0x02) {     
                                return6650data.ValData1.NoData = 0x01;
                                return6650data.ValData1.OlData = 0x00;
                                return6650data.ValData1.strUnitD1 = "mA";//mA
                                // iSubFunc still holds the previous frame's value at this point,
                                // because it is reassigned from payload byte 0 a few steps later.
                                if(return6650data.iSubFunc == 0x05){     
                                    return6650data.ValData1.strUnitD1 = "mA";//mA
                                }
                            }
    
                            // Worked example: flag byte 0x13 gives unit code 0, one decimal from
                            // bit 4, and auto step 3 in the low nibble, so a raw value of 215
                            // becomes 21.5.
                            point = (byte)((data[11] >> 4) & 0x01);
                            str = "";
                            strPoint = "";
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
    
                            return6650data.ValData1.ValD1 = doubleVal;
                            return6650data.ValData1.strValD1 = str;
                            return6650data.ValData1.pointPosD1 = point;
                            return6650data.iFunction = RCD;
                            return6650data.iSubFunc = data[0x00];
                            // Once the sub-function is known, every RCD mode except 5 reports the
                            // first reading in ms, overriding the unit chosen above. Mode 5, named
                            // RAMP in the mode table, keeps mA.
                            if(return6650data.iSubFunc != 0x05)
                            {
                                return6650data.ValData1.strUnitD1 = "ms";
                            }
                           
                            return6650data.iSubFuncF2 = data[0x01];
                            // amosChangeType becomes true when payload byte 1 differs from the
                            // trip-current byte of the last RCD frame. It also becomes true when
                            // the previous decoded function was not RCD. When true, it clears the
                            // six auto rows below. Both values are static, so every instance
                            // shares this memory.
                            if (amosiSubFuncF2 != data[1])
                            {
                                amosiSubFuncF2 = data[1];
                                amosChangeType = true;
                            }
                            else
                            {
                                amosChangeType = false;
                            }
                            // Only the RCD branch updates lastFunc after its test, so the first
                            // RCD frame after any other function always counts as a change.
                            if (lastFunc != RCD)
                            {
                                amosChangeType = true;
                                lastFunc = RCD;
                            }
                            return6650data.iSubFuncF3 = data[0x02];
                            return6650data.iSubFuncF4 = data[0x03];
                            return6650data.bTestFlag = (byte)(data[4] == 1 ? 1 : 0);
                            // Second RCD reading: unsigned, with bit 7 as the less-than mark. Unit
                            // codes: 0 mA, 1 ms, 2 V with forced no data, 3 V.
                            doubleVal = data[12] + data[13] * 256;
                            return6650data.ValData2.bLess = (byte)(((data[14] >> 7) & 0x01) != 0 ? 1 : 0);
                            unitBit = (byte)((data[14] >> 4) & 0x07);

                            if(unitBit == 0){ 
                                return6650data.ValData2.strUnitD1 = "mA";
                            }else if (unitBit == 0x01){
                                return6650data.ValData2.strUnitD1 = "ms";
                            }else if (unitBit == 0x02){
                                return6650data.ValData2.NoData = 0x01;
                                return6650data.ValData2.strUnitD1 = "V";
                            }else if (unitBit == 0x03){
                                return6650data.ValData2.strUnitD1 = "V";
                            }                                  

                            point = (byte)((data[14] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            return6650data.ValData2.ValD1 = doubleVal;
                            return6650data.ValData2.strValD1 = str;
                            return6650data.ValData2.pointPosD1 = point;
    
                            // Third reading in V, signed; it feeds the supply voltage routing
                            // below.
                            doubleVal = data[15] + data[16] * 256;
                            if ((data[17] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            unitBit = (byte)((data[17] >> 4) & 0x07);
                            return6650data.ValData3.strUnitD1 = "V";
                            point = (byte)((data[17] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            return6650data.ValData3.ValD1 = doubleVal;
                            return6650data.ValData3.strValD1 = str;
                            return6650data.ValData3.pointPosD1 = point;
                            dVal = data[24] + data[25] * 256;
                            dVal1 = data[26] + data[27] * 256;
                            // UL again comes from the raw integer of payload bytes 18 and 19,
                            // without scaling.
                            return6650data.UlValue = data[18] + data[19] * 256;
                            // UF takes the scaled second reading now, before the no-data
                            // substitution below replaces ValD1.
                            return6650data.UfValue = return6650data.ValData2.ValD1;
                            // Same L-PE/N-PE/L-N routing on data[21] bits 0 and 3 as in VOLTAGE.
                            if ((data[21] & 0x01) != 0) {
                                if ((data[21] & 0x08) != 0){
                                    return6650data.LpeValue = return6650data.ValData3.ValD1;
                                    return6650data.NpeValue = dVal;
                                    return6650data.LnValue = dVal1;
                                }else{
                                    return6650data.LpeValue = 5000001;
                                    return6650data.NpeValue = 5000001;
                                    return6650data.LnValue = 5000001;
                                }                                       
                            }else if ((data[21] & 0x08) != 0){
                                return6650data.NpeValue = return6650data.ValData3.ValD1;
                                return6650data.LpeValue = dVal;
                                return6650data.LnValue = dVal1;
                            }else{
                                return6650data.LpeValue = 5000001;
                                return6650data.NpeValue = 5000001;
                                return6650data.LnValue = 5000001;
                            }                                
    
                            // Fourth reading from payload bytes 18 to 20, signed, in V.
                            doubleVal = data[18] + data[19] * 256;
                            if ((data[20] & 0x80) != 0){
                                doubleVal = 0-doubleVal;
                            }
                            unitBit = (byte)((data[20] >> 4) & 0x07);
                            return6650data.ValData4.strUnitD1 = "V";
                            point = (byte)((data[20] & 0x0f));
                            byteFormat(ref doubleVal, point, ref strPoint, ref str);
                            return6650data.ValData4.ValD1 = doubleVal;
                            return6650data.ValData4.strValD1 = str;
                            return6650data.ValData4.pointPosD1 = point;
    
                            // Unlike the other branches, RCD also rewrites the reading text to
                            // "---" or "OL". The copies stored into the auto slots below therefore
                            // carry that text.
                            if (return6650data.ValData1.NoData != 0){
                                return6650data.ValData1.ValD1 = 5000001;
                                return6650data.ValData1.strValD1 = "---";
                            }else if (return6650data.ValData1.OlData != 0){
                                return6650data.ValData1.ValD1 = 5000002;
                                return6650data.ValData1.strValD1 = "OL";
                            }
    
                            if (return6650data.ValData2.NoData != 0){
                                return6650data.ValData2.ValD1 = 5000001;
                                return6650data.ValData2.strValD1 = "---";
                            }else if (return6650data.ValData2.OlData != 0) {
                                return6650data.ValData2.ValD1 = 5000002;
                                return6650data.ValData2.strValD1 = "OL";
                            }
    
                            if (return6650data.ValData3.NoData != 0){
                                return6650data.ValData3.ValD1 = 5000001;
                                return6650data.ValData3.strValD1 = "---";
                            }else if (return6650data.ValData3.OlData != 0){
                                return6650data.ValData3.ValD1 = 5000002;
                                return6650data.ValData3.strValD1 = "OL";
                            }
    
                            if (return6650data.ValData4.NoData != 0){
                                return6650data.ValData4.ValD1 = 5000001;
                                return6650data.ValData4.strValD1 = "---";
                            }else if (return6650data.ValData4.OlData != 0){
                                return6650data.ValData4.ValD1 = 5000002;
                                return6650data.ValData4.strValD1 = "OL";
                            }
                            // Sub-function 0 is the auto sequence. The low nibble of the first
                            // flag byte names the step just measured, 1 to 6; any other value
                            // stores nothing.
                            if (return6650data.iSubFunc == 0){
                                bVal = (byte)(data[11] & 0x0f);

                                // A change of trip current or of function blanks every row before
                                // this frame's step is stored, so results from a different setting
                                // never mix.
                                if (amosChangeType){
                                    amosNew1 = "---";
                                    amosNew2 = "---";
                                    amosNew3 = "---";
                                    amosNew4 = "---";
                                    amosNew5 = "---";
                                    amosNew6 = "---";
                                }

                                // Each step copies ValData1 into its slot, writes its row and
                                // resets every later row to "---", so restarting at step 1 wipes
                                // the rest of the previous run. Example: steps 1, 2 and then 1
                                // again leave row 2 back at "---".
                                switch (bVal){
                                    case 0x01:
                                        return6650data.RcdValue.X12At0 = return6650data.ValData1;
                                        // Steps 1 and 2 prefix ">" when the reading carries the
                                        // less-than mark. iFunction is RCD at this point, so only
                                        // bLess decides.
                                        if ((return6650data.ValData1.bLess != 0) && (return6650data.iFunction != VOLTAGE)){
                                            amosNew1 = ">"+return6650data.ValData1.strValD1;
                                        }else{
                                            amosNew1 = return6650data.RcdValue.X12At0.strValD1;
                                        }

                                        amosNew2 = "---";
                                        amosNew3 = "---";
                                        amosNew4 = "---";
                                        amosNew5 = "---";
                                        amosNew6 = "---";
                                        break;
                                    case 0x02:
                                        return6650data.RcdValue.X12At180 = return6650data.ValData1;
                                        if ((return6650data.ValData1.bLess != 0) && (return6650data.iFunction != VOLTAGE)){
                                            amosNew2 = ">" + return6650data.ValData1.strValD1;
                                        }else{
                                            amosNew2 = return6650data.RcdValue.X12At180.strValD1;
                                        }
                                        amosNew3 = "---";
                                        amosNew4 = "---";
                                        amosNew5 = "---";
                                        amosNew6 = "---";
                                        break;
                                    case 0x03:
                                        return6650data.RcdValue.X1At0 = return6650data.ValData1;
                                        return6650data.strRCD3 = strVal = return6650data.RcdValue.X1At0.strValD1;
                                        amosNew3 = strVal;
                                        amosNew4 = "---";
                                        amosNew5 = "---";
                                        amosNew6 = "---";
                                        break;
                                    case 0x04:
                                        return6650data.RcdValue.X1At180 = return6650data.ValData1;
                                        return6650data.strRCD4 = strVal = return6650data.RcdValue.X1At180.strValD1;
                                        amosNew4 = strVal;
                                        amosNew5 = "---";
                                        amosNew6 = "---";
                                        break;
                                    case 0x05:
                                        
                                        return6650data.RcdValue.X5At0 = return6650data.ValData1;
                                        return6650data.strRCD5 = strVal = return6650data.RcdValue.X5At0.strValD1;
                                        amosNew5 = strVal;
                                        amosNew6 = "---";
                                        break;
                                    case 0x06:
                                        return6650data.RcdValue.X5At180 = return6650data.ValData1;
                                        return6650data.strRCD6 = strVal = return6650data.RcdValue.X5At180.strValD1;
                                        amosNew6 = strVal;
                                        break;
                                }
                            }
                        }
                    }
                    // Text composition runs whether or not the marker branch decoded anything,
                    // using whatever return6650data holds. Codes below RCD, meaning EARTH to
                    // LOOP_PFC and also 0 before any decode, show two readings with their unit
                    // text.
                    if ((return6650data.iFunction != RCD) && (return6650data.iFunction < RCD)){
                        return6650data.strValue1 = return6650data.ValData1.strValD1;
                        return6650data.strValue2 = return6650data.ValData2.strValD1;
                        // The less-than mark adds "<" for VOLTAGE and ">" for the others. Overload
                        // then replaces the text before no-data is tried, so a reading flagged
                        // both ways shows "OL" while its ValD1 is 5000001.
                        if ((return6650data.ValData1.bLess != 0) && (return6650data.iFunction == VOLTAGE))
                            return6650data.strValue1 = "<" + return6650data.ValData1.strValD1;
                        if ((return6650data.ValData1.bLess != 0) && (return6650data.iFunction != VOLTAGE))
                            return6650data.strValue1 = ">" + return6650data.ValData1.strValD1;
                        if (return6650data.ValData1.OlData != 0){
                            return6650data.strValue1 = "OL";
                        }else if (return6650data.ValData1.NoData != 0){
                            return6650data.strValue1 = "----";
                        }
                        if (return6650data.ValData2.OlData != 0){
                            return6650data.strValue2 = "OL";
                        }else if (return6650data.ValData2.NoData != 0){
                            return6650data.strValue2 = "----";
                        }

                        // Units are copied as decoded, including "1.2.3" or "2.1.3" phase-order
                        // text for VOLTAGE.
                        return6650data.strUnit1 = return6650data.ValData1.strUnitD1;
                        return6650data.strUnit2 = return6650data.ValData2.strUnitD1;
                        
                    }else if (return6650data.iSubFunc == 0x00){                           
                        return6650data.strRCD1 = amosNew1;
                        return6650data.strRCD2 = amosNew2;
                        return6650data.strRCD3 = amosNew3;
                        return6650data.strRCD4 = amosNew4;
                        return6650data.strRCD5 = amosNew5;
                        return6650data.strRCD6 = amosNew6;
                        
                        // Slot flags override the row text. No-data is tested after overload, so
                        // "----" wins when both are set.
                        if (return6650data.RcdValue.X12At0.OlData != 0){
                            return6650data.strRCD1 = "OL";
                        }
                        if (return6650data.RcdValue.X12At0.NoData != 0){
                            return6650data.strRCD1 = "----";
                        }
    
                        if (return6650data.RcdValue.X12At180.OlData != 0){
                            return6650data.strRCD2 = "OL";
                        }
                        if (return6650data.RcdValue.X12At180.NoData != 0){
                            return6650data.strRCD2 = "----";
                        }
    
                        if (return6650data.RcdValue.X1At0.OlData != 0) {
                            return6650data.strRCD3 = "OL";
                        }
                        if (return6650data.RcdValue.X1At0.NoData != 0){
                            return6650data.strRCD3 = "----";
                        }
    
                        if (return6650data.RcdValue.X1At180.OlData != 0){
                            return6650data.strRCD4 = "OL";
                        }
                        if (return6650data.RcdValue.X1At180.NoData != 0){
                            return6650data.strRCD4 = "----";
                        }
    
                        if (return6650data.RcdValue.X5At0.OlData != 0){
                            return6650data.strRCD5 = "OL";
                        }
                        if (return6650data.RcdValue.X5At0.NoData != 0){
                            return6650data.strRCD5 = "----";
                        }
    
                        if (return6650data.RcdValue.X5At180.OlData != 0){
                            return6650data.strRCD6 = "OL";
                        }
                        if (return6650data.RcdValue.X5At180.NoData != 0){
                            return6650data.strRCD6 = "----";
                        }
                        
                        // Trip-current indices 0, 1 and 6, which the trip-current table names
                        // 30mA, 100mA and 10mA, show all six rows. Any other rating leaves the x5
                        // rows empty. "ms" is appended even to "OL" and "----".
                        if ((return6650data.iSubFuncF2 == 0) || (return6650data.iSubFuncF2 == 1) || (return6650data.iSubFuncF2 == 6)){
                            return6650data.strRCD1 = "x1/2  0° : " + return6650data.strRCD1 + "ms";
                            return6650data.strRCD2 = "x1/2  180° : " + return6650data.strRCD2 + "ms";
                            return6650data.strRCD3 = "x1     0° : " + return6650data.strRCD3 + "ms";
                            return6650data.strRCD4 = "x1     180° : " + return6650data.strRCD4 + "ms";
                            return6650data.strRCD5 = "x5      0° : " + return6650data.strRCD5 + "ms";
                            return6650data.strRCD6 = "x5      180° : " + return6650data.strRCD6 + "ms";
                        }else{
                            return6650data.strRCD1 = "x1/2  0° : " + return6650data.strRCD1 + "ms";
                            return6650data.strRCD2 = "x1/2  180° : " + return6650data.strRCD2 + "ms";
                            return6650data.strRCD3 = "x1     0° : " + return6650data.strRCD3 + "ms";
                            return6650data.strRCD4 = "x1     180° : " + return6650data.strRCD4 + "ms";
                            return6650data.strRCD5 = "";
                            return6650data.strRCD6 = "";
                        }
                    }else{
                        // Non-auto RCD modes show only the first reading, with ">" for the
                        // less-than mark and the usual "OL"/"----" override; the second value and
                        // unit are blank.
                        if (return6650data.ValData1.bLess != 0){
                            return6650data.strValue1 =  ">" + return6650data.ValData1.strValD1;
                        }else{
                            return6650data.strValue1 = return6650data.ValData1.strValD1;
                        }
                        if (return6650data.ValData1.OlData != 0){
                            return6650data.strValue1 = "OL";
                        }else if (return6650data.ValData1.NoData != 0){
                            return6650data.strValue1 = "----";
                        }
                        return6650data.strUnit1 = return6650data.ValData1.strUnitD1;
                        return6650data.strValue2 = "";
                        return6650data.strUnit2 = "";
                    }
    
                    // EARTH has no selectable parameters: only a "ZERO" label, an empty parameter
                    // record and icon 1. Example record: readings 0.35 Ω and 2.0 mA give
                    // "0.35Ω.,2.0mA".
                    if (return6650data.iFunction == EARTH){
                        return6650data.strF1Name = "";
                        return6650data.strF1Value = "";
                        return6650data.strF2Name = "";
                        return6650data.strF2Value = "";
                        return6650data.strF3Name = "";
                        return6650data.strF3Value = "";
                        return6650data.strF4Name = "ZERO";
                        return6650data.strF4Value = "";
                        return6650data.bottompicIndex = 1;
                        return6650data.strparameters = "";
                        return6650data.strresults = return6650data.strValue1 + return6650data.strUnit1 + ".," + return6650data.strValue2 + return6650data.strUnit2;
                    }else if (return6650data.iFunction == INSULATION){
                        // INSULATION tables are indexed by raw payload bytes: terminal voltage 0
                        // to 3, beeper and lock 0 or 1, and reference 0 to 10. A larger byte
                        // raises IndexOutOfRangeException, and the method then never returns true.
                        strVal1 = new string[4] { "125v", "250v", "500", "1000",};
                        strVal2 = new string[2] { "OFF", "ON",};
                        strVal3 = new string[11] { "0.125MΩ","0.25MΩ","0.5MΩ","1.0MΩ","2.0MΩ","5.0MΩ","10.0MΩ","20.0MΩ","50.0MΩ","100MΩ","200MΩ",};

                        return6650data.strF1Name = "Terminal voltage";
                        return6650data.strF1Value = strVal1[return6650data.iSubFunc];
                        return6650data.strF2Name = "Beeper";
                        return6650data.strF2Value = strVal2[return6650data.bBeepFlag];
                        return6650data.strF3Name = "Lock";
                        return6650data.strF3Value = strVal2[return6650data.bLockFlag];
                        return6650data.strF4Name = "Reference";
                        return6650data.strF4Value = strVal3[return6650data.iSubFuncF4];
                        return6650data.bottompicIndex = 0;
                        // Example parameter record: "Terminal
                        // voltage=500,Beeper=ON,Lock=OFF,Reference=1.0MΩ" for indexes 2, 1, 0 and
                        // 3.
                        return6650data.strparameters = return6650data.strF1Name + "=" + return6650data.strF1Value + "," + return6650data.strF2Name + "=" + return6650data.strF2Value + "," + return6650data.strF3Name + "=" + return6650data.strF3Value + "," + return6650data.strF4Name + "=" + return6650data.strF4Value;
                        return6650data.strresults = return6650data.strValue1 + return6650data.strUnit1 + ".," + return6650data.strValue2 + return6650data.strUnit2;
                    }else if (return6650data.iFunction == LOW_OHM){
                        // LOW_OHM ranges 0 to 7. The ZERO value is "PIC_CLRZERO" when the zero
                        // flag is 1 and empty otherwise; the third parameter is blank.
                        strVal1 = new string[8] { "0.5Ω","1.0Ω","2.0Ω","5.0Ω","10.0Ω","20.0Ω","50.0Ω","100.0Ω",};
                        strVal2 = new string[2] { "OFF", "ON",};
                        strVal3 = new string[2] { "", "PIC_CLRZERO",};
                        return6650data.strF1Name = "Continuity";
                        return6650data.strF1Value = strVal1[return6650data.iSubFunc];
                        return6650data.strF2Name = "Beeper";
                        return6650data.strF2Value = strVal2[return6650data.bBeepFlag];
                        return6650data.strF3Name = "";
                        return6650data.strF3Value = "";
                        return6650data.strF4Name = "ZERO";
                        return6650data.strF4Value = strVal3[return6650data.bCalFlag];
                        return6650data.bottompicIndex = 0;
                        // The blank third parameter is left out of the LOW_OHM parameter record.
                        return6650data.strparameters = return6650data.strF1Name + "=" + return6650data.strF1Value + "," + return6650data.strF2Name + "=" + return6650data.strF2Value + "," + return6650data.strF4Name + "=" + return6650data.strF4Value;
                        return6650data.strresults = return6650data.strValue1 + return6650data.strUnit1 + ".," + return6650data.strValue2 + return6650data.strUnit2;
                    }else if (return6650data.iFunction == VOLTAGE){
                        // VOLTAGE sub-functions 0 to 3 name L-PE, N-PE, L-N and Phase;
                        // sub-function 3 also changes the function name below.
                        strVal1 = new string[4] { "L-PE", "N-PE", "L-N", "Phase",};
                        return6650data.strF1Name = "V/Phase";
                        return6650data.strF1Value = strVal1[return6650data.iSubFunc];
                        return6650data.strF2Name = "";
                        return6650data.strF2Value = "";
                        return6650data.strF3Name = "";
                        return6650data.strF3Value = "";
                        return6650data.strF4Name = "";
                        return6650data.strF4Value = "";
                        // Renders the three supply voltages. The routing step sets all three to
                        // 5000001 together, so testing NpeValue alone is enough to blank all
                        // three.
                        getStringValue();
                        if (return6650data.NpeValue == 5000001){
                            return6650data.strNpe = "---";
                            return6650data.strLpe = "---";
                            return6650data.strLn = "---";
                        }
                        return6650data.strparameters = return6650data.strF1Name + "=" + return6650data.strF1Value;
                        // Example: 230 V, 50.0 HZ and supplies 230, 0 and 230 give
                        // "230V.,50.0HZ.,L-PE=230V.,N-PE=0V.,L-N=230V".
                        return6650data.strresults = return6650data.strValue1 + return6650data.strUnit1 + ".," + return6650data.strValue2 + return6650data.strUnit2 + ".,L-PE=" + return6650data.strLpe + "V.,N-PE=" + return6650data.strNpe + "V.,L-N=" + return6650data.strLn + "V";
                    }else if (return6650data.iFunction == LOOP_PFC){
                        // LOOP_PFC tables: sub-function 0 or 1 and current setting 0 or 1, with
                        // ZERO shown as "PIC_CLRZERO" when the zero flag is 1.
                        strVal1 = new string[2] { "L-PE", "L-N",};
                        strVal2 = new string[2] { "NO Trip","Hi Amp",};
                        strVal3 = new string[2] { "", "PIC_CLRZERO",};
                        return6650data.strF1Name = "Loop/PFC";
                        return6650data.strF1Value = strVal1[return6650data.iSubFunc];
                        return6650data.strF2Name = "Current";
                        return6650data.strF2Value = strVal2[return6650data.iSubFuncF2];
                        return6650data.strF3Name = "";
                        return6650data.strF3Value = "";
                        return6650data.strF4Name = "ZERO";
                        return6650data.strF4Value = strVal3[return6650data.bCalFlag];
                        // The screen form of UL uses ":" and the record form uses "=". Both switch
                        // to dashes when the third reading has no data.
                        return6650data.strUL = "UL:" + return6650data.UlValue.ToString("F0") + " V";
                        strULRecord = "UL=" + return6650data.UlValue.ToString("F0") + " V";
                        if (return6650data.ValData3.NoData != 0){
                            return6650data.strUL = "UL:---- V";
                            strULRecord = "UL=---- V";
                        }                            
                        getStringValue();
                        if (return6650data.NpeValue == 5000001){
                            return6650data.strNpe = "---";
                            return6650data.strLpe = "---";
                            return6650data.strLn = "---";
                        }
                        strindex3 = new string[2] { "NG","OK",};
                        // Sub-function 0 records PFC together with the current setting; otherwise
                        // the record says PSC and omits the setting. ZERO is recorded as NG or OK
                        // from the zero flag.
                        if (return6650data.iSubFunc == 0){
                            return6650data.strparameters = return6650data.strF1Name + "=" + return6650data.strF1Value + ",PFC," + return6650data.strF2Name + "=" + return6650data.strF2Value + "," + return6650data.strF4Name + "=" + strindex3[return6650data.bCalFlag];
    
                        }else{
                            return6650data.strparameters = return6650data.strF1Name + "=" + return6650data.strF1Value + ",PSC," + return6650data.strF4Name + "=" + strindex3[return6650data.bCalFlag];
                        }    
    
                        // The LOOP record extends the VOLTAGE-style record with the UL field, e.g.
                        // ".,UL=230 V".
                        return6650data.strresults = return6650data.strValue1 + return6650data.strUnit1 + ".," + return6650data.strValue2 + return6650data.strUnit2 + ".,L-PE=" + return6650data.strLpe + "V.,N-PE=" + return6650data.strNpe + "V.,L-N=" + return6650data.strLn + "V.," + strULRecord;
                    }else if (return6650data.iFunction == RCD){
                        // RCD tables: mode names 0 to 5, trip currents by mode, the RCD type from
                        // payload byte 2 (0 to 3), and the phase from payload byte 3 (0 or 1).
                        strVal1 = new string[6] { "Auto", "X1/2", "X1", "X2", "X5", "RAMP",};
                        strVal2 = new string[7] { "30mA", "100mA", "300mA", "500mA", "650mA", "1000mA", "10mA",};
                        strVal3 = new string[6] { "30mA", "100mA", "300mA", "500mA", "650mA", "10mA",};
                        strVal4 = new string[7] { "30mA", "100mA", "300mA", "500mA", "650mA", "10mA", "1000mA"};
                        strVal5 = new string[3] { "30mA","100mA","10mA"};
                        strVal6 = new string[4] { "AC G", "AC S", "DC G", "DC S"};
                        strindex1 = new string[2] { "0°", "180°",};
                        return6650data.strF1Name = "RCD";
                        return6650data.strF1Value = strVal1[return6650data.iSubFunc];
                        return6650data.strF2Name = "Trip current";
                        // Modes 0, 1, 2 and 4 take the trip current from strVal2, and modes 3 and
                        // 5 from strVal4, which orders 10mA and 1000mA the other way round.
                        // Example: byte 1 = 5 gives 1000mA in mode 1 but 10mA in mode 3.
                        switch (return6650data.iSubFunc){
                            case 0:
                            case 1:
                            case 2:
                                return6650data.strF2Value = strVal2[return6650data.iSubFuncF2];
                                break;
                            case 3:
                            case 5:
                                return6650data.strF2Value = strVal4[return6650data.iSubFuncF2];
                                break;
                            case 4:
                                return6650data.strF2Value = strVal2[return6650data.iSubFuncF2];
     
                                break;
                        }
                        return6650data.strF3Name = "Type Of RCD";
                        return6650data.strF3Value = strVal6[return6650data.iSubFuncF3];
                        return6650data.strF4Name = "";
                        return6650data.strF4Value = "";
                        // The phase angle applies only to single-shot modes; auto mode measures
                        // both angles as separate rows.
                        if (return6650data.iSubFunc != 0){
                            return6650data.strF4Name = "0°/180°";
                            return6650data.strF4Value = strindex1[return6650data.iSubFuncF4];
                        }
                        // UL and UF are rounded to whole volts; for example, a UF of 12.6 shows as
                        // "UF:13 V". UF switches to dashes when the second reading has no data,
                        // and UL when the fourth does.
                        return6650data.strUL = "UL:" + return6650data.UlValue.ToString("F0") + " V";
                        return6650data.strUF = "UF:" + return6650data.UfValue.ToString("F0") + " V";
                        if (return6650data.ValData2.NoData != 0) {
                            return6650data.strUF = "UF:---- V";
                        }
                        if (return6650data.ValData4.NoData != 0){
                            return6650data.strUL = "UL:---- V";
                        }
                        getStringValue();
                        if (return6650data.NpeValue == 5000001){
                            return6650data.strNpe = "---";
                            return6650data.strLpe = "---";
                            return6650data.strLn = "---";
                        }
                        // The RCD parameter record names only trip current and RCD type; the mode
                        // goes into strfunction instead.
                        return6650data.strparameters = return6650data.strF2Name + "=" + return6650data.strF2Value + "," + return6650data.strF3Name + "=" + return6650data.strF3Value;
                        // Single-shot records start with the phase and one reading. Auto records
                        // list the six rows, then the supply voltages, UF and UL.
                        if (return6650data.iSubFunc != 0){
                            return6650data.strresults = "Phase=" + return6650data.strF4Value + ".," + return6650data.strValue1 + return6650data.strUnit1 + ".,L-PE=" + return6650data.strLpe + "V.,N-PE=" + return6650data.strNpe + "V.,L-N=" + return6650data.strLn + "V.," + return6650data.strUF + ".," + return6650data.strUL;
                        }else{
                            return6650data.strresults = return6650data.strRCD1 + ".," + return6650data.strRCD2 + ".," + return6650data.strRCD3 + ".," + return6650data.strRCD4 + ".," + return6650data.strRCD5 + ".," + return6650data.strRCD6 + ".,L-PE=" + return6650data.strLpe + "V.,N-PE=" + return6650data.strNpe + "V.,L-N=" + return6650data.strLn + "V.," + return6650data.strUF + "." + "," + return6650data.strUL;
                        }
                        // Turns every ":" into "=" for the record. Example: "UL:230 V" becomes
                        // "UL=230 V" and "x1/2  0° : 21.5ms" becomes "x1/2  0° = 21.5ms".
                        return6650data.strresults = return6650data.strresults.Replace(":", "=");
                    }
                    
                    // For mains functions, the bottom icon comes from the low nibble of data[21]:
                    // 0 gives 3, 1 gives 2, 2 gives 4 and 3 gives 5, while other values keep the
                    // previous index. Any unit bit in payload byte 17 then forces icon 6.
                    if ((return6650data.iFunction == VOLTAGE) || (return6650data.iFunction == LOOP_PFC) || (return6650data.iFunction == RCD)){
                        unitBit = (byte)(data[0x15] & 0x0f);
                        switch (unitBit){
                            case 0:
                                return6650data.bottompicIndex = 3;
                                break;
                            case 1:
                                return6650data.bottompicIndex = 2;
                                break;
                            case 2:
                                return6650data.bottompicIndex = 4;
                                break;
                            case 3:
                                return6650data.bottompicIndex = 5;
                                break;
                        }
                        if ((data[17] & 0x70) != 0) {
                            return6650data.bottompicIndex = 6;
                        }
                    }
                    // Names are indexed by iFunction minus EARTH, so only codes 0x31 to 0x36 are
                    // accepted. With iFunction 0 the range test fails and strfunction keeps its
                    // old value.
                    names = new string[6] { "EARTH", "INSULATION", "LOW OHM", "VOLTAGE/Phase,", "LOOP/PFC", "RCD,"};
                    if ((return6650data.iFunction - EARTH < 6) && (return6650data.iFunction - EARTH > -1)){
                        return6650data.strfunction = names[return6650data.iFunction - EARTH];
                    }
                    // RCD appends the mode name, e.g. "RCD,Auto" or "RCD,X1".
                    if (return6650data.iFunction == RCD) {
                        return6650data.strfunction = return6650data.strfunction + return6650data.strF1Value;
                    }
    
                    // VOLTAGE appends "Phase" for sub-function 3 and "Voltage" otherwise, e.g.
                    // "VOLTAGE/Phase,Voltage".
                    if (return6650data.iFunction == VOLTAGE){
                        if (return6650data.iSubFunc == 3) {
                            return6650data.strfunction = return6650data.strfunction + "Phase";
                        }else{
                            return6650data.strfunction = return6650data.strfunction + "Voltage";
                        }
                    }
                    // strresults stays null until a function branch has set it, for example while
                    // iFunction is 0. The null test keeps Replace from throwing.
                    if(!System.Object.ReferenceEquals(return6650data.strresults, null))
                    {
                        return6650data.strresults = return6650data.strresults.Replace("Ohm", "Ω");
                    }
                    str1 = "";
                    str2 = "";
                    str3 = "";
                    str4 = "";
                    str5 = "";
                    str6 = "";
                    
                    // "HV" comes from bit 0 of payload byte 23, the same bit that sets bAlarmFlag.
                    if ((data[0x17] & 0x01) != 0){
                        str1 = "HV,";
                    }
    
                    // The beep word is listed only for EARTH, LOOP_PFC and RCD.
                    if ((return6650data.iFunction == EARTH) || (return6650data.iFunction == LOOP_PFC) || (return6650data.iFunction == RCD)) {
                        if (return6650data.bBeepFlag != 0){
                            str2 = "Beep,";
                        }
                    }
    
                    // The lock word is listed for every function except INSULATION, whose lock is
                    // already shown among its parameters.
                    if (return6650data.iFunction != INSULATION){
                        if (return6650data.bLockFlag != 0){
                            str3 = "Lock,";
                        }
                    }
    
                    if (return6650data.bHoldFlag != 0){
                        str4 = "Hold,";
                    }
    
                    if (return6650data.bWarnFlag != 0){
                        str5 = "Warn,";
                    }
                    // Example: hold and warn set with nothing else gives "Hold,Warn,".
                    return6650data.strstatus = str1 + str2 + str3 + str4 + str5;
                    if ((return6650data.iFunction == LOW_OHM) || (return6650data.iFunction == LOOP_PFC)){
                        if (return6650data.bCalFlag != 0){
                            str6 = "ZERO=OK,";
                        }
                    }
    
                    // bTestRet 0 maps to valid, 1 to invalid and 2 to testing, matching the bits
                    // decoded from payload byte 23.
                    strindex4 = new string[3] { "Test Result=Valid", "Test Result=Invalid", "Testing",};
                    return6650data.strtestresult = strindex4[return6650data.bTestRet];
                    return true;
                }
                // Returned when byte 2 is not 0x1E; return6650data is left unchanged in that case.
                return false;
        }

        /// <summary>
        /// Formats the three supply voltages with no decimals in the current culture, rounding
        /// scaled values: 229.6 becomes "230". The callers then swap in dashes when the sentinel is
        /// present.
        /// </summary>
        private void getStringValue()
        {
            return6650data.strNpe = return6650data.NpeValue.ToString("F0");
            return6650data.strLpe = return6650data.LpeValue.ToString("F0");
            return6650data.strLn = return6650data.LnValue.ToString("F0");
        }

        /// <summary>
        /// Divides val by ten point times and formats it with point decimals in the en-US culture.
        /// Example: 12345 with point 3 gives 12.345 and the text "12.345"; with point 0 it stays
        /// 12345 and gives "12345". Both val and str are written back to the caller.
        /// </summary>
        private static void byteFormat(ref double val, byte point, ref string strPoint, ref string str)
        {
            // Builds a fixed-point format string such as "f2". A nibble value up to 15 asks for up
            // to 15 decimals.
            strPoint = string.Format("f{0}", point);
            for (int i = 0; i < point; i++)
                val = val / 10;
            
            // The fixed-point format rounds to point decimals, so the text shows the intended
            // digits even when repeated division leaves a slightly inexact double in val.
            str = val.ToString(strPoint, culture);
        }
    }
}
