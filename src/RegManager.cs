/*
 * Builds a machine install code, stores and reads back install and registration codes in the
 * registry, and checks a registration code against the install code. GenInstallCode assembles a
 * 27-character, six-group code from the clock, random digits, the build's install code version,
 * the OS version, the program language and the CPU clock speed. StoreInstallCode spreads the
 * code's characters among random decoy values under numbered registry names, and
 * GetInstallCodeFromReg gathers them back. SaveRegCode and GetRegCodeFromReg do the same for the
 * registration code under a second subkey, which also holds two application flags. VerifyRegCode
 * parses a registration code by its leading digits, matches it to install-code digits and a
 * checksum, and decodes its feature bits into a RegCodeInfo.
 */
using System;
using Microsoft.Win32;
using QuabeLix.LiveUpdate.Strucs;
using QuabeLix.Utils;
using QuabeLix.Version;

namespace QuabeLix.LiveUpdate
        {
        /// <summary>
        /// Keeps no fields. Stored data lives in the registry under two subkeys, one for the
        /// install code and one for the registration code, in either the current-user or the
        /// local-machine hive.
        /// </summary>
        public class RegManager
                {
                /// <summary>
                /// No setup is needed, because the methods share nothing but the registry, the
                /// clock and static application state.
                /// </summary>
                public RegManager()
                        {
                        }

                /// <summary>
                /// Builds a new install code on each call, so two calls give different codes
                /// because the time and random digits change. When every piece is one character the
                /// result has six dash-separated groups of 2, 4, 4, 4, 4 and 4 characters, 27 in
                /// all. StoreInstallCode and VerifyRegCode pick characters from the result by
                /// index, so they depend on this length and layout.
                /// </summary>
                public string GenInstallCode()
                        {
                        string installCode;

                        string monthS;					// string representation of Month

                        string one_dd, two_dd;			// two strings representing the day
                        string one_yy, two_yy;			// two strings representing the year

                        string one_HH, two_HH;			// two strings representing the hours
                        string one_mm, two_mm;			// two strings representing the minutes
                        string one_ss, two_ss;			// two strings representing the seconds

                        string M_one;					// hex representation of (Day * 4) + Hour
                        string MSSrand;					// fourth digit of the CPU speed, or random
                        string MSHS_one;				// hex representation of (Culture * 4) + OS major version

                        string random0_one;				// random int between 0 and 8
                        string random1;					// random int between 0 and 8

                        string randomMC_one;			// Random number in machine code (first number)
                        string randomMC_two;			// Random number in machine code (second number)
                        string randomMC_three;			// Random number in machine code (third number)

                        string InstallCodeVersion;		// the install code version number
                        // These three hold the characters at indexes 0, 2 and 3 of the version
                        // string, and they land at install-code indexes 9, 10 and 20.
                        string installVersion_one;
                        string installVersion_two;
                        string installVersion_three;

                        string OSVersion_one;			// the Operating System Version number
                        string OSVersion_two;
                        string OSVersion_three;

                        // Single digit for the program language. It is folded into MSHS_one and
                        // does not appear in the code by itself.
                        string progCultureSubCode;

                        // Maximum CPU clock speed from getCPU, or 0 when it could not be read.
                        int cpu;

                        // One generator supplies every random digit in this call.
                        Random rnd = new Random();

                        // Month 1 to 12 is formatted as one hex digit, so October to December
                        // become A, B and C and the month always fills a single character.
                        monthS = string.Format("{0:X1}", Int32.Parse(DateTime.Now.ToString("MM")));	// returns a string representation of Month

                        // Each date part is formatted with a fixed two-digit pattern and split
                        // into tens and units. For example, day 07 gives one_dd 0 and two_dd 7,
                        // and the two land far apart in the code, at indexes 14 (inside M_one) and
                        // 18.
                        one_dd = DateTime.Now.ToString("dd").Substring(0, 1);
                        two_dd = DateTime.Now.ToString("dd").Substring(1, 1);
                        // Only the last two digits of the four-digit year are kept. For a year
                        // ending in 47, one_yy is 4 and two_yy is 7, and the code puts two_yy
                        // first, so the pair appears reversed as 74.
                        one_yy = DateTime.Now.ToString("yyyy").Substring(2, 1);
                        two_yy = DateTime.Now.ToString("yyyy").Substring(3, 1);

                        // Hours use the 24-hour HH pattern, so one_HH is 0, 1 or 2. Together with
                        // day tens of at most 3, this keeps M_one at 14 or below, which is one hex
                        // digit.
                        one_HH = DateTime.Now.ToString("HH").Substring(0, 1);
                        two_HH = DateTime.Now.ToString("HH").Substring(1, 1);
                        // Minute tens go to index 3 and minute units to index 19. The units digit
                        // is one of the five digits VerifyRegCode ties to the registration code.
                        one_mm = DateTime.Now.ToString("mm").Substring(0, 1);
                        two_mm = DateTime.Now.ToString("mm").Substring(1, 1);
                        // Second tens go to index 15 and units to index 21. VerifyRegCode also
                        // checks both of these against the registration code.
                        one_ss = DateTime.Now.ToString("ss").Substring(0, 1);
                        two_ss = DateTime.Now.ToString("ss").Substring(1, 1);

                        // Next(0, 9) excludes its upper bound, so the digit is 0 to 8. It sits at
                        // index 8 of the code and is the first of the five digits VerifyRegCode
                        // pairs with the registration code.
                        random0_one = rnd.Next(0, 9).ToString();
                        if (Int32.Parse(random0_one) > 8) random0_one = "8";
                        // random1 is also 0 to 8 and goes to index 4, which VerifyRegCode checks
                        // as well.
                        random1 = rnd.Next(0, 9).ToString();

                        // getCPU returns 0 on any failure or when no processor is listed, and 0
                        // selects the random branch below.
                        cpu = getCPU();

                        // When the speed is known, the four machine-code characters come from it,
                        // so the same machine gives the same last group each time.
                        if (cpu != 0)
                                {
                                string cpu_gs;

                                // The speed is padded to at least four digits, so 800 becomes
                                // 0800. A five-digit speed would keep only its first four
                                // characters here.
                                cpu_gs = cpu.ToString("0000");

                                randomMC_one = cpu_gs.Substring(0, 1);
                                // ORing the first digit with 8 sets its high bit, giving 8 to 15,
                                // written as one hex digit 8 to F. For example, speed 2400 gives 2
                                // OR 8 = 10, which is A. The last group is then A, MSSrand 0,
                                // randomMC_three 0 and randomMC_two 4, which reads A004.
                                randomMC_one = Convert.ToString(Int32.Parse(randomMC_one) | 8);
                                randomMC_one = string.Format("{0:X1}", Int32.Parse(randomMC_one));
                                randomMC_two = cpu_gs.Substring(1, 1);
                                randomMC_three = cpu_gs.Substring(2, 1);
                                // The fourth digit becomes MSSrand, which is placed second in the
                                // last group, ahead of the third and second digits.
                                MSSrand = cpu_gs.Substring(3, 1);
                                }
                        else
                                {
                                // Without a CPU reading, the first digit is masked with 7, so it
                                // is 0 to 7. Combined with the OR with 8 in the other branch, the
                                // high bit of index 23 shows whether the last group came from the
                                // CPU speed.
                                randomMC_one = rnd.Next(0, 9).ToString();
                                randomMC_one = (Int32.Parse(randomMC_one) & 7).ToString();
                                // The other three machine-code characters are plain random digits
                                // from 0 to 8.
                                randomMC_two = rnd.Next(0, 9).ToString();
                                randomMC_three = rnd.Next(0, 9).ToString();
                                MSSrand = rnd.Next(0, 9).ToString();
                                }

                        // GetInstallCodeFromReg later reads the first and third characters of this
                        // string back as a whole part and tenths, and uses them to choose which
                        // layout to rebuild.
                        InstallCodeVersion = QuabelixVersion.InstallCodeVersion;			// Install Code Version number

                        // The characters at indexes 0, 2 and 3 are taken and the one at index 1 is
                        // skipped. The first two go to code indexes 9 and 10, and the third goes
                        // to index 20.
                        installVersion_one = InstallCodeVersion.Substring(0, 1);
                        installVersion_two = InstallCodeVersion.Substring(2, 1);
                        installVersion_three = InstallCodeVersion.Substring(3, 1);

                        string osvers;

                        // The OS major.minor version is parsed as a number with the XML culture
                        // and rewritten with exactly two decimals. A 6.1 system therefore gives
                        // 6.10, whose digits below are 6, 1 and 0.
                        osvers = Double.Parse(Environment.OSVersion.Version.ToString(2), Utils.XmlGenUtils.XMLCulture).ToString("0.00");

                        // Index 1 holds the decimal separator written by the 0.00 format, so
                        // indexes 0, 2 and 3 are the major digit and the two minor digits.
                        OSVersion_one = osvers.Substring(0, 1);
                        OSVersion_two = osvers.Substring(2, 1);
                        OSVersion_three = osvers.Substring(3, 1);

                        OSVersion_one = Convert.ToString(Int32.Parse(OSVersion_one) - 4);	// start version numbering at "4"
                        // A major digit below 4 would go negative after the shift, so it is
                        // clamped to 0. A 6.x system gives 6 - 4 = 2.
                        if (Int32.Parse(OSVersion_one) < 0) OSVersion_one = "0";

                        #region Culture

                        // The language digit starts at 1. The value fr keeps 1, en gives 2, and
                        // any other language keeps 1. With the shifted OS digit at most 5, culture
                        // times 4 plus that digit stays at 13 or below, which is one hex digit.
                        progCultureSubCode = "1";
                        if (QuabelixVersion.progLanguage == "fr")
                                {
                                progCultureSubCode = "1";
                                }
                        else if (QuabelixVersion.progLanguage == "en")
                                {
                                progCultureSubCode = "2";
                                }

                        #endregion

                        if (OSVersion_one.Length == 0) OSVersion_one = "0";
                        if (OSVersion_two.Length == 0) OSVersion_two = "0";
                        if (OSVersion_three.Length == 0) OSVersion_three = "0";

                        if (Int32.Parse(OSVersion_two) > 9) OSVersion_two = "X";
                        if (Int32.Parse(OSVersion_three) > 9) OSVersion_three = "X";

                        // For example, day 27 at 19 hours gives 2 * 4 + 1 = 9. Day tens of at most
                        // 3 and hour tens of at most 2 keep the value at 14 or below, which is hex
                        // E.
                        M_one = string.Format("{0:X1}", Int32.Parse(one_dd) * 4 + Int32.Parse(one_HH));			// returns a hex representation of (Day * 4) + Hour
                        // For example, English, which is 2, on a 6.x system gives 2 * 4 + 2 = 10,
                        // written as A at index 16.
                        MSHS_one = string.Format("{0:X1}", Int32.Parse(progCultureSubCode) * 4 + Int32.Parse(OSVersion_one));	// returns a hex representation of (Culture * 4) + OS major version

                        // Index map of the result: 0 and 1 are year units and tens; 3 is minute
                        // tens; 4 is random1; 5 and 6 are the OS minor digits; 8 is random0_one; 9
                        // and 10 are the first two version characters; 11 is hour units; 13 is the
                        // month; 14 is M_one; 15 is second tens; 16 is MSHS_one; 18 is day units;
                        // 19 is minute units; 20 is the third version character; 21 is second
                        // units; 23 to 26 are the machine code. StoreInstallCode and VerifyRegCode
                        // read these positions.
                        installCode =	two_yy + one_yy + "-" +					// Year
                                        one_mm + random1 + OSVersion_two + OSVersion_three + "-" + // Minute, Random, OS minor version
                                        random0_one + installVersion_one + installVersion_two + two_HH + "-" + // Random, Install Code Version Number, Hour
                                        monthS + M_one + one_ss + MSHS_one + "-" +		// Month, M_one, second, MSHS_one
                                        two_dd + two_mm + installVersion_three + two_ss + "-" + // Day, Minute, Install Code Version, Second
                                        randomMC_one + MSSrand + randomMC_three + randomMC_two; // Machine code

                        return installCode;
                        }

                /// <summary>
                /// Writes the install code one character per registry value under the current-user
                /// InstallCode subkey, using value names 1 to 100. Only 22 names carry code
                /// characters; every other name gets a random digit from GetRandow, so the stored
                /// values do not read as the code in order. The input must have at least 27
                /// characters because index 26 is read. The dash positions 2, 7, 12, 17 and 22 are
                /// never stored.
                /// </summary>
                public void StoreInstallCode(string installCode)
                        {
                        // This must match the subkey that GetInstallCodeFromReg reads, so the two
                        // must change together.
                        string currKey = @"Software\QuabeLix_v5\InstallCode\";

                        // Writes always go to the current-user hive. Only reading can target the
                        // local-machine hive.
                        RegistryKey rootKey = Registry.CurrentUser;

                        // Name 1 must always be written, because GetInstallCodeFromReg treats its
                        // presence as the sign that an install code is stored.
                        UtilsPref.addKey(rootKey, currKey, "1", GetRandow());			//Key 1 is Random
                        UtilsPref.addKey(rootKey, currKey, "2", installCode.Substring(0, 1));	//<Key 2, 3> are Year
                        UtilsPref.addKey(rootKey, currKey, "3", installCode.Substring(1, 1));
                        UtilsPref.addKey(rootKey, currKey, "4", GetRandow());			// Others are randoms
                        // Indexes 3 and 4, which are minute tens and random1, go to names 5 and 6.
                        UtilsPref.addKey(rootKey, currKey, "5", installCode.Substring(3, 1));
                        UtilsPref.addKey(rootKey, currKey, "6", installCode.Substring(4, 1));

                        for (int k = 7; k <= 8; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        // Index 5, the first OS minor digit, goes to name 9. Index 6 goes to name
                        // 34 further down, so value names do not follow the order of the code.
                        UtilsPref.addKey(rootKey, currKey, "9", installCode.Substring(5, 1));

                        // The runs of decoy names between code names range from one to 13 names.
                        // This keeps the code characters at irregular spacing, and any change must
                        // keep the same name for each index on both the write and read sides.
                        for (int k = 10; k <= 16; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        // Names 17 and 26 hold indexes 9 and 10, the first two version characters.
                        // GetInstallCodeFromReg reads these two first to decide which layout to
                        // rebuild.
                        UtilsPref.addKey(rootKey, currKey, "17", installCode.Substring(9, 1));

                        for (int k = 18; k <= 25; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        UtilsPref.addKey(rootKey, currKey, "26", installCode.Substring(10, 1));

                        for (int k = 27; k <= 33; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        UtilsPref.addKey(rootKey, currKey, "34", installCode.Substring(6, 1));

                        for (int k = 35; k <= 47; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        // Index 8, which is random0_one, goes to name 48, and index 11, the hour
                        // units, goes to name 61 below.
                        UtilsPref.addKey(rootKey, currKey, "48", installCode.Substring(8, 1));

                        for (int k = 49; k <= 60; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        UtilsPref.addKey(rootKey, currKey, "61", installCode.Substring(11, 1));

                        for (int k = 62; k <= 66; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        // From here the last three groups are written: indexes 13 to 16 go to
                        // names 67, 73, 74 and 80; indexes 18 to 21 go to 85, 88, 91 and 94;
                        // indexes 23 to 26 go to 97 to 100.
                        UtilsPref.addKey(rootKey, currKey, "67", installCode.Substring(13, 1));
                        for (int k = 68; k <= 72; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "73", installCode.Substring(14, 1));
                        UtilsPref.addKey(rootKey, currKey, "74", installCode.Substring(15, 1));
                        for (int k = 75; k <= 79; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "80", installCode.Substring(16, 1));
                        for (int k = 81; k <= 84; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "85", installCode.Substring(18, 1));
                        for (int k = 86; k <= 87; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "88", installCode.Substring(19, 1));
                        for (int k = 89; k <= 90; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "91", installCode.Substring(20, 1));
                        for (int k = 92; k <= 93; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "94", installCode.Substring(21, 1));
                        for (int k = 95; k <= 96; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "97", installCode.Substring(23, 1));
                        UtilsPref.addKey(rootKey, currKey, "98", installCode.Substring(24, 1));
                        UtilsPref.addKey(rootKey, currKey, "99", installCode.Substring(25, 1));
                        UtilsPref.addKey(rootKey, currKey, "100", installCode.Substring(26, 1));

                        }

                /// <summary>
                /// Reads the install code stored under the current-user hive. The result is an
                /// empty string when name 1 is missing there.
                /// </summary>
                public string GetInstallCode()
                        {
                        return GetInstallCodeFromReg(Enums.StoredRegType.CurrentUser);
                        }

                /// <summary>
                /// Performs the same read from the local-machine hive, using the same subkey and
                /// value names.
                /// </summary>
                public string GetInstallCodePre6_4()
                        {
                        return GetInstallCodeFromReg(Enums.StoredRegType.LocalMachine);
                        }

                /// <summary>
                /// Rebuilds an install code from the numbered values written by StoreInstallCode,
                /// choosing one of three layouts from the stored version characters. A name that is
                /// not present comes back as the fallback X passed to getKey. If name 1 is missing,
                /// nothing else is read and the empty string is returned.
                /// </summary>
                private string GetInstallCodeFromReg(Enums.StoredRegType RegistryType)
                        {
                        string installCode = "";
                        string key2, key3, key5, key6, key9, key17, key26, key34, key48, key61, key67;
                        string key73, key74, key80, key85, key88, key91, key94, key97, key98, key99, key100;
                        float codeVersion;

                        // This must match the subkey that StoreInstallCode writes.
                        string currKey = @"Software\QuabeLix_v5\InstallCode\";

                        RegistryKey rootKey;

                        // Any RegistryType other than CurrentUser reads from the local-machine
                        // hive.
                        if (RegistryType == Enums.StoredRegType.CurrentUser) rootKey = Registry.CurrentUser;
                        else rootKey = Registry.LocalMachine;

                        // Name 1 only marks presence. Its content is a random digit and is not
                        // used.
                        if (UtilsPref.getKey(rootKey, currKey, "1", null) != null)
                                {
                                // The two version characters are read first because they decide
                                // which names make up the code.
                                key17 = UtilsPref.getKey(rootKey, currKey, "17", "X").ToString();
                                key26 = UtilsPref.getKey(rootKey, currKey, "26", "X").ToString();
                                // Name 17 is parsed as hex and name 26 adds tenths. Characters 4
                                // and 1 give 4.1, which selects the six-group layout. Characters 3
                                // and 5 give 3.5, which selects the 21-character layout starting
                                // with 2-. Values below 3.2 select the four-group layout.
                                codeVersion = Int32.Parse(key17, System.Globalization.NumberStyles.AllowHexSpecifier) + Int32.Parse(key26) / 10f;

                                if (codeVersion >= 4)	// six group install code
                                        {
                                        key2 = UtilsPref.getKey(rootKey, currKey, "2", "X").ToString();
                                        key3 = UtilsPref.getKey(rootKey, currKey, "3", "X").ToString();
                                        key5 = UtilsPref.getKey(rootKey, currKey, "5", "X").ToString();
                                        key6 = UtilsPref.getKey(rootKey, currKey, "6", "X").ToString();
                                        key9 = UtilsPref.getKey(rootKey, currKey, "9", "X").ToString();
                                        key34 = UtilsPref.getKey(rootKey, currKey, "34", "X").ToString();
                                        key48 = UtilsPref.getKey(rootKey, currKey, "48", "X").ToString();
                                        key61 = UtilsPref.getKey(rootKey, currKey, "61", "X").ToString();
                                        key67 = UtilsPref.getKey(rootKey, currKey, "67", "X").ToString();
                                        key73 = UtilsPref.getKey(rootKey, currKey, "73", "X").ToString();
                                        key74 = UtilsPref.getKey(rootKey, currKey, "74", "X").ToString();
                                        key80 = UtilsPref.getKey(rootKey, currKey, "80", "X").ToString();
                                        key85 = UtilsPref.getKey(rootKey, currKey, "85", "X").ToString();
                                        key88 = UtilsPref.getKey(rootKey, currKey, "88", "X").ToString();
                                        key91 = UtilsPref.getKey(rootKey, currKey, "91", "X").ToString();
                                        key94 = UtilsPref.getKey(rootKey, currKey, "94", "X").ToString();
                                        key97 = UtilsPref.getKey(rootKey, currKey, "97", "X").ToString();
                                        key98 = UtilsPref.getKey(rootKey, currKey, "98", "X").ToString();
                                        key99 = UtilsPref.getKey(rootKey, currKey, "99", "X").ToString();
                                        key100 = UtilsPref.getKey(rootKey, currKey, "100", "X").ToString();

                                        // This concatenation reverses StoreInstallCode exactly.
                                        // Names 2 and 3 give indexes 0 and 1; names 5, 6, 9 and 34
                                        // give indexes 3 to 6; names 48, 17, 26 and 61 give
                                        // indexes 8 to 11; and so on, with dashes reinserted at 2,
                                        // 7, 12, 17 and 22 for a 27-character result.
                                        installCode = key2 + key3 + "-" + key5 + key6 + key9 + key34 + "-" + key48 + key17 + key26 + key61
                                                        + "-" + key67 + key73 + key74 + key80 + "-" + key85 + key88 + key91 + key94 + "-" + key97 + key98 + key99 + key100;
                                        }
                                else if (codeVersion >= 3.2 && codeVersion < 4)
                                        {
                                        Int16.Parse(UtilsPref.getKey(rootKey, currKey, "2", "X").ToString());
                                        key5 = UtilsPref.getKey(rootKey, currKey, "5", "X").ToString();
                                        key6 = UtilsPref.getKey(rootKey, currKey, "6", "X").ToString();
                                        key9 = UtilsPref.getKey(rootKey, currKey, "9", "X").ToString();
                                        key34 = UtilsPref.getKey(rootKey, currKey, "34", "X").ToString();
                                        key48 = UtilsPref.getKey(rootKey, currKey, "48", "X").ToString();
                                        key61 = UtilsPref.getKey(rootKey, currKey, "61", "X").ToString();
                                        key67 = UtilsPref.getKey(rootKey, currKey, "67", "X").ToString();
                                        key73 = UtilsPref.getKey(rootKey, currKey, "73", "X").ToString();
                                        key74 = UtilsPref.getKey(rootKey, currKey, "74", "X").ToString();
                                        key80 = UtilsPref.getKey(rootKey, currKey, "80", "X").ToString();
                                        key85 = UtilsPref.getKey(rootKey, currKey, "85", "X").ToString();
                                        key88 = UtilsPref.getKey(rootKey, currKey, "88", "X").ToString();
                                        key91 = UtilsPref.getKey(rootKey, currKey, "91", "X").ToString();
                                        key94 = UtilsPref.getKey(rootKey, currKey, "94", "X").ToString();

                                        // This is the 21-character form: a literal 2- prefix
                                        // followed by four groups of four. VerifyRegCode
                                        // recognises it by its length.
                                        installCode = "2-" + key5 + key6 + key9 + key34 + "-" + key48 + key17 + key26 + key61 + "-"
                                                        + key67 + key73 + key74 + key80 + "-" + key85 + key88 + key91 + key94;
                                        }
                                else
                                        {
                                        key9 = UtilsPref.getKey(rootKey, currKey, "9", "X").ToString();
                                        key34 = UtilsPref.getKey(rootKey, currKey, "34", "X").ToString();
                                        key48 = UtilsPref.getKey(rootKey, currKey, "48", "X").ToString();
                                        key61 = UtilsPref.getKey(rootKey, currKey, "61", "X").ToString();
                                        key67 = UtilsPref.getKey(rootKey, currKey, "67", "X").ToString();
                                        key73 = UtilsPref.getKey(rootKey, currKey, "73", "X").ToString();
                                        key74 = UtilsPref.getKey(rootKey, currKey, "74", "X").ToString();
                                        key80 = UtilsPref.getKey(rootKey, currKey, "80", "X").ToString();
                                        key85 = UtilsPref.getKey(rootKey, currKey, "85", "X").ToString();
                                        key88 = UtilsPref.getKey(rootKey, currKey, "88", "X").ToString();
                                        key91 = UtilsPref.getKey(rootKey, currKey, "91", "X").ToString();
                                        key94 = UtilsPref.getKey(rootKey, currKey, "94", "X").ToString();
                                        key97 = UtilsPref.getKey(rootKey, currKey, "97", "X").ToString();
                                        key98 = UtilsPref.getKey(rootKey, currKey, "98", "X").ToString();

                                        // This is the oldest form: four groups of four, 19
                                        // characters in all. It starts with name 9, and names 17
                                        // and 26 sit inside its first group.
                                        installCode = key9 + key17 + key26 + key34 + "-" + key48 + key61 + key67 + key73 + "-"
                                                        + key74 + key80 + key85 + key88 + "-" + key91 + key94 + key97 + key98;
                                        }
                                }
                        return installCode;
                        }

                /// <summary>
                /// Checks the current-user registration code against the current-user install code.
                /// Any exception along the way, such as Substring or Parse failing on a short,
                /// empty or non-numeric string, produces a result whose Status is 0 instead of
                /// propagating to the caller.
                /// </summary>
                public RegCodeInfo VerifyRegCode()
                        {
                        RegCodeInfo result = new RegCodeInfo();
                        try
                                {
                                // Both strings come from the current-user hive. An empty string
                                // from either makes a later Substring throw, and the catch below
                                // turns that into Status 0.
                                string installCode = GetInstallCode();
                                string strRegCode = GetRegCode();

                                result = VerifyRegCode(installCode, strRegCode);
                                return result;
                                }
                        catch
                                {
                                // Fields other than Status keep whatever the new RegCodeInfo
                                // starts with.
                                result.Status = 0;
                                return result;
                                }
                        }

                /// <summary>
                /// Parses RegCode by its first two digits. Values 2 and 3 use a fixed 22-character
                /// layout checked against four install-code digits. Any two-digit value from 10
                /// upward uses a layout chosen by the first digit, 1 to 8, and by the code's
                /// length, and is checked against five install-code digits and a checksum. Any
                /// other leading value leaves Status at 0. Only that last branch decodes feature
                /// bits, and it decodes them whatever the Status turns out to be.
                /// </summary>
                public RegCodeInfo VerifyRegCode(string installCode, string RegCode)
                        {
                        RegCodeInfo result = new RegCodeInfo();

                        // These are the five install-code digits that a valid registration code
                        // must complement to 9.
                        string error0, Error1, Error2, Error3, Error4;
                        // The six UAC_ strings hold registration characters. UAC_2 is run through
                        // GetDecimal first and later becomes maxVersionNum.
                        string UAC_0 = "";
                        string UAC_1 = "";
                        string UAC_2 = "";
                        string UAC_3 = "";
                        string UAC_4 = "";
                        string UAC_5 = "";

                        // CheckSum is computed from the decoded characters and compared with the
                        // number formed by kw8, kw15 and kw20.
                        short versionNum = 0, CheckSum = 0;
                        string kw8 = "", kw15 = "", kw20 = "", kw25 = "";
                        // These are decoded nibbles whose bits later become the OptionsEn,
                        // SpecialEn and Collections flags.
                        short OP1E = 0, OP2E = 0, OPW1E = 0, OPW2E = 0, OPV1E = 0, OPV2E = 0;
                        short UAC0 = 0, UAC1 = 0, UAC2 = 0, UAC3 = 0;
                        short R0E0 = 0, R0E1 = 0, R0E2 = 0, R1E0 = 0, R1E1 = 0, R1E2 = 0;
                        // English is the code's second character, a decimal digit. Its bits 1, 2
                        // and 4 switch on the OP1E options, the OP2E options and week counting.
                        // Francais and Spanish only feed the checksum.
                        short English = 0, Francais = 0, Spanish = 0;

                        #region Set Defaults

                        result.Status = 0; //invalid

                        #endregion

                        // Trimming drops surrounding whitespace, so every position below counts
                        // from the first real character.
                        RegCode = RegCode.Trim();

                        // The first two characters must parse as a number, and a non-numeric
                        // prefix throws here. For example, a code starting 15- gives 15 and takes
                        // the scrambled branch with layout digit 1.
                        versionNum = Int16.Parse(RegCode.Substring(0, 2));

                        // Version 2 and 3 codes have a first group of 2 characters followed by
                        // groups of 4, with dashes at 2, 7, 12 and 17. The UAC digits sit at 3, 6,
                        // 9 and 11, and the option digits at 4, 5, 8 and 10.
                        if (versionNum == 2)
                                {
                                UAC0 = Int16.Parse(RegCode.Substring(3, 1));
                                UAC1 = Int16.Parse(RegCode.Substring(6, 1));
                                UAC2 = Int16.Parse(RegCode.Substring(9, 1));
                                UAC3 = Int16.Parse(RegCode.Substring(11, 1));

                                OP1E = Int16.Parse(RegCode.Substring(4, 1));
                                OP2E = Int16.Parse(RegCode.Substring(5, 1));
                                OPW1E = Int16.Parse(RegCode.Substring(8, 1));
                                OPW2E = Int16.Parse(RegCode.Substring(10, 1));

                                // Each option digit plus a chosen install-code digit must equal 9.
                                // For example, if the install code starts with 3, OP1E must be 6.
                                // Indexes 0, 10, 13 and 16 are read from whichever install-code
                                // layout is passed in.
                                short R0a = (short)(OP1E + Int16.Parse(installCode.Substring(0, 1)));
                                short R1a = (short)(OP2E + Int16.Parse(installCode.Substring(13, 1)));
                                short R2a = (short)(OPW1E + Int16.Parse(installCode.Substring(10, 1)));
                                short R3a = (short)(OPW2E + Int16.Parse(installCode.Substring(16, 1)));

                                // The UAC digits are integer averages. UAC1 must equal (UAC0 +
                                // OP1E + OPW2E) / 3 rounded down, so values 4, 6 and 3, which sum
                                // to 13, require UAC1 to be 4.
                                if (R0a == 9 &&
                                    R1a == 9 &&
                                    R2a == 9 &&
                                    R3a == 9 &&
                                    UAC1 == (UAC0 + OP1E + OPW2E) / 3 &&
                                    UAC3 == (UAC2 + OP2E + OPW1E) / 3)
                                        {
                                        result.Status = 1;		//This is valid Regular Edition

                                        // A valid version 2 code grants OptionsEn 2 and no week
                                        // limit. An invalid one sets Status to 0 and leaves every
                                        // other field as the new RegCodeInfo started.
                                        result.OptionsEn = 2;
                                        result.maxVersionNum = 3;	//Maximum version allowed
                                        result.numOfWeeks = 0;
                                        }
                                }
                        else if (versionNum == 3)
                                {
                                // Version 3 repeats the version 2 positions and adds a fourth
                                // group at 13 to 16 and a fifth at 18 to 21, which hold R0E0 to
                                // R1E2 and OPV1E and OPV2E.
                                UAC0 = Int16.Parse(RegCode.Substring(3, 1));
                                UAC1 = Int16.Parse(RegCode.Substring(6, 1));
                                UAC2 = Int16.Parse(RegCode.Substring(9, 1));
                                UAC3 = Int16.Parse(RegCode.Substring(11, 1));

                                OP1E = Int16.Parse(RegCode.Substring(4, 1));
                                OP2E = Int16.Parse(RegCode.Substring(5, 1));
                                OPW1E = Int16.Parse(RegCode.Substring(8, 1));
                                OPW2E = Int16.Parse(RegCode.Substring(10, 1));

                                R0E0 = Int16.Parse(RegCode.Substring(13, 1));
                                R0E1 = Int16.Parse(RegCode.Substring(14, 1));
                                R0E2 = Int16.Parse(RegCode.Substring(15, 1));
                                R1E0 = Int16.Parse(RegCode.Substring(16, 1));
                                R1E1 = Int16.Parse(RegCode.Substring(18, 1));
                                R1E2 = Int16.Parse(RegCode.Substring(19, 1));
                                OPV1E = Int16.Parse(RegCode.Substring(20, 1));
                                OPV2E = Int16.Parse(RegCode.Substring(21, 1));

                                // These are the same four complements to 9 as in version 2, and
                                // they are tested before anything else.
                                short R0a = (short)(OP1E + Int16.Parse(installCode.Substring(0, 1)));
                                short R1a = (short)(OP2E + Int16.Parse(installCode.Substring(13, 1)));
                                short R2a = (short)(OPW1E + Int16.Parse(installCode.Substring(10, 1)));
                                short R3a = (short)(OPW2E + Int16.Parse(installCode.Substring(16, 1)));

                                if (R0a == 9 &&
                                    R1a == 9 &&
                                    R2a == 9 &&
                                    R3a == 9)
                                        {
                                        // Next come the same two averages as in version 2.
                                        if (UAC1 == (UAC0 + OP1E + OPW2E) / 3 &&
                                            UAC3 == (UAC2 + OP2E + OPW1E) / 3)
                                                {
                                                // These are extra averages over the added digits:
                                                // R1E0 must equal (R0E0 + R0E1 + R0E2) / 3 and OPV2E
                                                // must equal (R1E1 + R1E2 + OPV1E) / 3, both rounded
                                                // down.
                                                if (R1E0 == (R0E0 + R0E1 + R0E2) / 3 &&
                                                    OPV2E == (R1E1 + R1E2 + OPV1E) / 3)
                                                        {
                                                        result.Status = 1;		//This is valid Regular Edition
                                                        }
                                                else
                                                        {
                                                        result.Status = 0;		//Full section keys are bad
                                                        }
                                                }
                                        else
                                                {
                                                result.Status = 0;		//Partial section keys are bad
                                                }
                                        }
                                else
                                        {
                                        result.Status = 0;
                                        }

                                // On success, the options level depends on one more sum. R0E0 plus
                                // (UAC0 + OPW2E) / 2 equal to 9 gives 4, and any other total gives
                                // 2. For example, R0E0 3 with UAC0 7 and OPW2E 5 gives 3 + 6 = 9,
                                // so the level is 4.
                                if (result.Status == 1)
                                        {
                                        if (R0E0 + (UAC0 + OPW2E) / 2 == 9)
                                                {
                                                result.OptionsEn = 4;
                                                }
                                        else
                                                {
                                                result.OptionsEn = 2;
                                                }
                                        }
                                // Unlike version 2, these two fields are set even when the code
                                // failed.
                                result.maxVersionNum = 3;	//Maximum version allowed
                                result.numOfWeeks = 0;
                                }
                        else if (versionNum > 9)
                                {
                                // The five install-code digits to complement depend on the
                                // install-code layout. A length of 27 means the six-group form, 21
                                // means the 2- form, and any other length is treated as the
                                // 19-character form. In the six-group form the digits are
                                // random0_one, second units, random1, second tens and minute
                                // units.
                                if (installCode.Length == 27)
                                        {
                                        Error4 = installCode.Substring(8, 1);
                                        Error3 = installCode.Substring(21, 1);
                                        Error2 = installCode.Substring(4, 1);
                                        Error1 = installCode.Substring(15, 1);
                                        error0 = installCode.Substring(19, 1);
                                        }
                                else if (installCode.Length == 21)
                                        {
                                        Error4 = installCode.Substring(7, 1);
                                        Error3 = installCode.Substring(20, 1);
                                        Error2 = installCode.Substring(3, 1);
                                        Error1 = installCode.Substring(14, 1);
                                        error0 = installCode.Substring(18, 1);
                                        }
                                else
                                        {
                                        Error4 = installCode.Substring(0, 1);
                                        Error3 = installCode.Substring(13, 1);
                                        Error2 = installCode.Substring(16, 1);
                                        Error1 = installCode.Substring(18, 1);
                                        error0 = installCode.Substring(6, 1);
                                        }

                                // Codes longer than 23 characters use the six-group, 29-character
                                // layout with dashes at 4, 9, 14, 19 and 24. Shorter codes use a
                                // 2-character first group. In both cases the first digit, 1 to 8,
                                // picks the position of every field.
                                if (RegCode.Length > 23)
                                        {
                                        // Layout 1 reads each field from a fixed position.
                                        // GetDecimal accepts hex letters, so option nibbles range
                                        // from 0 to 15. UAC_0, UAC_1, UAC_3, UAC_4 and UAC_5 must
                                        // be decimal digits, because Int16.Parse is applied to
                                        // them later.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 1)
                                                {
                                                UAC_0 = RegCode.Substring(5, 1);
                                                UAC_1 = RegCode.Substring(6, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(17, 1)).ToString();
                                                UAC_3 = RegCode.Substring(7, 1);
                                                UAC_4 = RegCode.Substring(18, 1);
                                                UAC_5 = RegCode.Substring(16, 1);

                                                OP1E = GetDecimal(RegCode.Substring(10, 1));
                                                OP2E = GetDecimal(RegCode.Substring(11, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(12, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(13, 1));
                                                // English must be a decimal digit, and in every
                                                // layout it is the second character.
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(21, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(22, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(23, 1));

                                                R1E2 = GetDecimal(RegCode.Substring(28, 1));
                                                R1E1 = GetDecimal(RegCode.Substring(27, 1));
                                                R1E0 = GetDecimal(RegCode.Substring(26, 1));

                                                Francais = GetDecimal(RegCode.Substring(2, 1));
                                                Spanish = GetDecimal(RegCode.Substring(3, 1));

                                                // The kw digits are kept as strings and parsed only
                                                // when the checksum is compared. They are not part
                                                // of the sum.
                                                kw8 = RegCode.Substring(8, 1);
                                                kw15 = RegCode.Substring(15, 1);
                                                kw20 = RegCode.Substring(20, 1);
                                                kw25 = RegCode.Substring(25, 1);

                                                // The checksum adds every decoded field, English
                                                // included but not the kw digits, plus a constant: 5
                                                // for layouts 1 and 5, 6 for 2 and 6, 7 for 3 and 7,
                                                // and 8 for 4 and 8. For example, fields summing to
                                                // 120 in layout 1 give 125, which needs kw8 1, kw15
                                                // 2 and kw20 5.
                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + R1E2 + R1E1 + R1E0
                                                                + Francais + Spanish + 5);
                                                }

                                        // Layout 2 reads the same fields as layout 1 from
                                        // different positions, and its checksum constant is 6.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 2)
                                                {
                                                UAC_0 = RegCode.Substring(6, 1);
                                                UAC_1 = RegCode.Substring(17, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(20, 1)).ToString();
                                                UAC_3 = RegCode.Substring(18, 1);
                                                UAC_4 = RegCode.Substring(23, 1);
                                                UAC_5 = RegCode.Substring(5, 1);

                                                OP1E = GetDecimal(RegCode.Substring(21, 1));
                                                OP2E = GetDecimal(RegCode.Substring(13, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(10, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(12, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(11, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(16, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(22, 1));

                                                R1E2 = GetDecimal(RegCode.Substring(3, 1));
                                                R1E1 = GetDecimal(RegCode.Substring(28, 1));
                                                R1E0 = GetDecimal(RegCode.Substring(2, 1));

                                                Francais = GetDecimal(RegCode.Substring(25, 1));
                                                Spanish = GetDecimal(RegCode.Substring(26, 1));

                                                kw8 = RegCode.Substring(15, 1);
                                                kw15 = RegCode.Substring(8, 1);
                                                kw20 = RegCode.Substring(7, 1);
                                                kw25 = RegCode.Substring(27, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + R1E2 + R1E1 + R1E0
                                                                + Francais + Spanish + 6);
                                                }

                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 3)
                                                {
                                                UAC_0 = RegCode.Substring(17, 1);
                                                UAC_1 = RegCode.Substring(23, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(18, 1)).ToString();
                                                UAC_3 = RegCode.Substring(21, 1);
                                                UAC_4 = RegCode.Substring(16, 1);
                                                UAC_5 = RegCode.Substring(12, 1);

                                                OP1E = GetDecimal(RegCode.Substring(7, 1));
                                                OP2E = GetDecimal(RegCode.Substring(6, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(8, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(20, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(10, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(13, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(15, 1));

                                                R1E2 = GetDecimal(RegCode.Substring(28, 1));
                                                R1E1 = GetDecimal(RegCode.Substring(2, 1));
                                                R1E0 = GetDecimal(RegCode.Substring(27, 1));

                                                Francais = GetDecimal(RegCode.Substring(26, 1));
                                                Spanish = GetDecimal(RegCode.Substring(25, 1));

                                                kw8 = RegCode.Substring(5, 1);
                                                kw15 = RegCode.Substring(22, 1);
                                                kw20 = RegCode.Substring(11, 1);
                                                kw25 = RegCode.Substring(3, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + R1E2 + R1E1 + R1E0
                                                                + Francais + Spanish + 7);
                                                }

                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 4)
                                                {
                                                UAC_0 = RegCode.Substring(28, 1);
                                                UAC_1 = RegCode.Substring(15, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(17, 1)).ToString();
                                                UAC_3 = RegCode.Substring(16, 1);
                                                UAC_4 = RegCode.Substring(12, 1);
                                                UAC_5 = RegCode.Substring(25, 1);

                                                OP1E = GetDecimal(RegCode.Substring(8, 1));
                                                OP2E = GetDecimal(RegCode.Substring(27, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(26, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(7, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(6, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(5, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(13, 1));

                                                R1E2 = GetDecimal(RegCode.Substring(22, 1));
                                                R1E1 = GetDecimal(RegCode.Substring(21, 1));
                                                R1E0 = GetDecimal(RegCode.Substring(20, 1));

                                                Francais = GetDecimal(RegCode.Substring(23, 1));
                                                Spanish = GetDecimal(RegCode.Substring(3, 1));

                                                kw8 = RegCode.Substring(18, 1);
                                                kw15 = RegCode.Substring(11, 1);
                                                kw20 = RegCode.Substring(10, 1);
                                                kw25 = RegCode.Substring(2, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + R1E2 + R1E1 + R1E0
                                                                + Francais + Spanish + 8);
                                                }

                                        // Layouts 5 to 8 reuse the positions of layouts 1 to 4,
                                        // except that two fields trade places. Here UAC_3 and kw8
                                        // swap positions 7 and 8 relative to layout 1.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 5)
                                                {
                                                UAC_0 = RegCode.Substring(5, 1);
                                                UAC_1 = RegCode.Substring(6, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(17, 1)).ToString();
                                                UAC_3 = RegCode.Substring(8, 1);
                                                UAC_4 = RegCode.Substring(18, 1);
                                                UAC_5 = RegCode.Substring(16, 1);

                                                OP1E = GetDecimal(RegCode.Substring(10, 1));
                                                OP2E = GetDecimal(RegCode.Substring(11, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(12, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(13, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(21, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(22, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(23, 1));

                                                R1E2 = GetDecimal(RegCode.Substring(28, 1));
                                                R1E1 = GetDecimal(RegCode.Substring(27, 1));
                                                R1E0 = GetDecimal(RegCode.Substring(26, 1));

                                                Francais = GetDecimal(RegCode.Substring(2, 1));
                                                Spanish = GetDecimal(RegCode.Substring(3, 1));
                                                kw8 = RegCode.Substring(7, 1);
                                                kw15 = RegCode.Substring(15, 1);
                                                kw20 = RegCode.Substring(20, 1);
                                                kw25 = RegCode.Substring(25, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + R1E2 + R1E1 + R1E0
                                                                + Francais + Spanish + 5);
                                                }

                                        // This layout matches layout 2, except that kw15 and kw20
                                        // swap positions 7 and 8.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 6)
                                                {
                                                UAC_0 = RegCode.Substring(6, 1);
                                                UAC_1 = RegCode.Substring(17, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(20, 1)).ToString();
                                                UAC_3 = RegCode.Substring(18, 1);
                                                UAC_4 = RegCode.Substring(23, 1);
                                                UAC_5 = RegCode.Substring(5, 1);

                                                OP1E = GetDecimal(RegCode.Substring(21, 1));
                                                OP2E = GetDecimal(RegCode.Substring(13, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(10, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(12, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(11, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(16, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(22, 1));

                                                R1E2 = GetDecimal(RegCode.Substring(3, 1));
                                                R1E1 = GetDecimal(RegCode.Substring(28, 1));
                                                R1E0 = GetDecimal(RegCode.Substring(2, 1));

                                                Francais = GetDecimal(RegCode.Substring(25, 1));
                                                Spanish = GetDecimal(RegCode.Substring(26, 1));
                                                kw8 = RegCode.Substring(15, 1);
                                                kw15 = RegCode.Substring(7, 1);
                                                kw20 = RegCode.Substring(8, 1);
                                                kw25 = RegCode.Substring(27, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + R1E2 + R1E1 + R1E0
                                                                + Francais + Spanish + 6);
                                                }

                                        // This layout matches layout 3, except that kw8 and kw20
                                        // swap positions 5 and 11.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 7)
                                                {
                                                UAC_0 = RegCode.Substring(17, 1);
                                                UAC_1 = RegCode.Substring(23, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(18, 1)).ToString();
                                                UAC_3 = RegCode.Substring(21, 1);
                                                UAC_4 = RegCode.Substring(16, 1);
                                                UAC_5 = RegCode.Substring(12, 1);

                                                OP1E = GetDecimal(RegCode.Substring(7, 1));
                                                OP2E = GetDecimal(RegCode.Substring(6, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(8, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(20, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(10, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(13, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(15, 1));

                                                R1E2 = GetDecimal(RegCode.Substring(28, 1));
                                                R1E1 = GetDecimal(RegCode.Substring(2, 1));
                                                R1E0 = GetDecimal(RegCode.Substring(27, 1));

                                                Francais = GetDecimal(RegCode.Substring(26, 1));
                                                Spanish = GetDecimal(RegCode.Substring(25, 1));
                                                kw8 = RegCode.Substring(11, 1);
                                                kw15 = RegCode.Substring(22, 1);
                                                kw20 = RegCode.Substring(5, 1);
                                                kw25 = RegCode.Substring(3, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + R1E2 + R1E1 + R1E0
                                                                + Francais + Spanish + 7);
                                                }

                                        // This layout matches layout 4, except that kw15 and kw20
                                        // swap positions 10 and 11.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 8)
                                                {
                                                UAC_0 = RegCode.Substring(28, 1);
                                                UAC_1 = RegCode.Substring(15, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(17, 1)).ToString();
                                                UAC_3 = RegCode.Substring(16, 1);
                                                UAC_4 = RegCode.Substring(12, 1);
                                                UAC_5 = RegCode.Substring(25, 1);

                                                OP1E = GetDecimal(RegCode.Substring(8, 1));
                                                OP2E = GetDecimal(RegCode.Substring(27, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(26, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(7, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(6, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(5, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(13, 1));

                                                R1E2 = GetDecimal(RegCode.Substring(22, 1));
                                                R1E1 = GetDecimal(RegCode.Substring(21, 1));
                                                R1E0 = GetDecimal(RegCode.Substring(20, 1));
                                                Francais = GetDecimal(RegCode.Substring(23, 1));
                                                Spanish = GetDecimal(RegCode.Substring(3, 1));

                                                kw8 = RegCode.Substring(18, 1);
                                                kw15 = RegCode.Substring(10, 1);
                                                kw20 = RegCode.Substring(11, 1);
                                                kw25 = RegCode.Substring(2, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + R1E2 + R1E1 + R1E0
                                                                + Francais + Spanish + 8);
                                                }
                                        }
                                else
                                        {
                                        // Short layouts have a 2-character first group and dashes
                                        // at 2, 7 and 12, plus 17 for layouts 5 to 8. Layouts 1 to
                                        // 4 read only the UAC, OP and English fields. OPV, R0E0
                                        // and the R1E values stay 0, so their feature bits stay
                                        // clear.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 1)
                                                {
                                                UAC_0 = RegCode.Substring(3, 1);
                                                UAC_1 = RegCode.Substring(4, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(15, 1)).ToString();
                                                UAC_3 = RegCode.Substring(6, 1);
                                                UAC_4 = RegCode.Substring(16, 1);
                                                UAC_5 = RegCode.Substring(14, 1);

                                                OP1E = GetDecimal(RegCode.Substring(8, 1));
                                                OP2E = GetDecimal(RegCode.Substring(9, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(10, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(11, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                kw8 = RegCode.Substring(5, 1);
                                                kw15 = RegCode.Substring(13, 1);

                                                // Short layouts 1 to 4 use a two-digit check. The
                                                // sum is capped at 99 and subtracted from 100, so a
                                                // sum of 37 gives 63, matched as kw8 6 and kw15 3. A
                                                // sum of 100 or more caps to 99 and gives 1, which
                                                // means kw8 0 and kw15 1.
                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English);
                                                if (CheckSum > 99) CheckSum = 99;
                                                CheckSum = (short)(100 - CheckSum);
                                                }

                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 2)
                                                {
                                                UAC_0 = RegCode.Substring(4, 1);
                                                UAC_1 = RegCode.Substring(15, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(6, 1)).ToString();
                                                UAC_3 = RegCode.Substring(16, 1);
                                                UAC_4 = RegCode.Substring(14, 1);
                                                UAC_5 = RegCode.Substring(3, 1);

                                                OP1E = GetDecimal(RegCode.Substring(9, 1));
                                                OP2E = GetDecimal(RegCode.Substring(11, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(8, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(10, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                kw8 = RegCode.Substring(13, 1);
                                                kw15 = RegCode.Substring(5, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English);
                                                if (CheckSum > 99) CheckSum = 99;
                                                CheckSum = (short)(100 - CheckSum);
                                                }

                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 3)
                                                {
                                                UAC_0 = RegCode.Substring(15, 1);
                                                UAC_1 = RegCode.Substring(13, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(16, 1)).ToString();
                                                UAC_3 = RegCode.Substring(8, 1);
                                                UAC_4 = RegCode.Substring(14, 1);
                                                UAC_5 = RegCode.Substring(10, 1);

                                                OP1E = GetDecimal(RegCode.Substring(5, 1));
                                                OP2E = GetDecimal(RegCode.Substring(4, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(6, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(3, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                kw8 = RegCode.Substring(9, 1);
                                                kw15 = RegCode.Substring(11, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English);
                                                if (CheckSum > 99) CheckSum = 99;
                                                CheckSum = (short)(100 - CheckSum);
                                                }

                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 4)
                                                {
                                                UAC_0 = RegCode.Substring(11, 1);
                                                UAC_1 = RegCode.Substring(13, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(15, 1)).ToString();
                                                UAC_3 = RegCode.Substring(14, 1);
                                                UAC_4 = RegCode.Substring(10, 1);
                                                UAC_5 = RegCode.Substring(9, 1);

                                                OP1E = GetDecimal(RegCode.Substring(6, 1));
                                                OP2E = GetDecimal(RegCode.Substring(3, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(4, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(5, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                kw8 = RegCode.Substring(16, 1);
                                                kw15 = RegCode.Substring(8, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English);
                                                if (CheckSum > 99) CheckSum = 99;
                                                CheckSum = (short)(100 - CheckSum);
                                                }

                                        // Short layout 5 keeps the positions of short layout 1 and
                                        // adds OPV1E, OPV2E and R0E0 at 19 to 21 and a third check
                                        // digit kw20 at 18. It uses the same added constants as
                                        // the long layouts, while the R1E values stay 0.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 5)
                                                {
                                                UAC_0 = RegCode.Substring(3, 1);
                                                UAC_1 = RegCode.Substring(4, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(15, 1)).ToString();
                                                UAC_3 = RegCode.Substring(6, 1);
                                                UAC_4 = RegCode.Substring(16, 1);
                                                UAC_5 = RegCode.Substring(14, 1);

                                                OP1E = GetDecimal(RegCode.Substring(8, 1));
                                                OP2E = GetDecimal(RegCode.Substring(9, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(10, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(11, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(19, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(20, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(21, 1));

                                                kw8 = RegCode.Substring(5, 1);
                                                kw15 = RegCode.Substring(13, 1);
                                                kw20 = RegCode.Substring(18, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English
                                                                + OPV1E + OPV2E + R0E0 + 5);
                                                }

                                        // Short layouts 6 to 8 read the same fourteen fields from
                                        // their own positions, adding constants 6, 7 and 8.
                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 6)
                                                {
                                                UAC_0 = RegCode.Substring(4, 1);
                                                UAC_1 = RegCode.Substring(15, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(18, 1)).ToString();
                                                UAC_3 = RegCode.Substring(16, 1);
                                                UAC_4 = RegCode.Substring(21, 1);
                                                UAC_5 = RegCode.Substring(3, 1);

                                                OP1E = GetDecimal(RegCode.Substring(19, 1));
                                                OP2E = GetDecimal(RegCode.Substring(11, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(8, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(10, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(9, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(14, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(20, 1));

                                                kw8 = RegCode.Substring(13, 1);
                                                kw15 = RegCode.Substring(5, 1);
                                                kw20 = RegCode.Substring(6, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English + OPV1E + OPV2E + R0E0 + 6);
                                                }

                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 7)
                                                {
                                                UAC_0 = RegCode.Substring(15, 1);
                                                UAC_1 = RegCode.Substring(21, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(16, 1)).ToString();
                                                UAC_3 = RegCode.Substring(19, 1);
                                                UAC_4 = RegCode.Substring(14, 1);
                                                UAC_5 = RegCode.Substring(10, 1);

                                                OP1E = GetDecimal(RegCode.Substring(5, 1));
                                                OP2E = GetDecimal(RegCode.Substring(4, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(6, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(18, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(8, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(11, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(13, 1));

                                                kw8 = RegCode.Substring(9, 1);
                                                kw15 = RegCode.Substring(20, 1);
                                                kw20 = RegCode.Substring(3, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English + OPV1E + OPV2E + R0E0 + 7);
                                                }

                                        if (Int16.Parse(RegCode.Substring(0, 1)) == 8)
                                                {
                                                UAC_0 = RegCode.Substring(21, 1);
                                                UAC_1 = RegCode.Substring(13, 1);
                                                UAC_2 = GetDecimal(RegCode.Substring(15, 1)).ToString();
                                                UAC_3 = RegCode.Substring(14, 1);
                                                UAC_4 = RegCode.Substring(10, 1);
                                                UAC_5 = RegCode.Substring(18, 1);

                                                OP1E = GetDecimal(RegCode.Substring(6, 1));
                                                OP2E = GetDecimal(RegCode.Substring(20, 1));
                                                OPW1E = GetDecimal(RegCode.Substring(19, 1));
                                                OPW2E = GetDecimal(RegCode.Substring(5, 1));
                                                English = Int16.Parse(RegCode.Substring(1, 1));

                                                OPV1E = GetDecimal(RegCode.Substring(4, 1));
                                                OPV2E = GetDecimal(RegCode.Substring(3, 1));
                                                R0E0 = GetDecimal(RegCode.Substring(11, 1));

                                                kw8 = RegCode.Substring(16, 1);
                                                kw15 = RegCode.Substring(8, 1);
                                                kw20 = RegCode.Substring(9, 1);

                                                CheckSum = (short)(Int16.Parse(UAC_0) + Int16.Parse(UAC_1) + Int16.Parse(UAC_2)
                                                                + Int16.Parse(UAC_3) + Int16.Parse(UAC_4) + Int16.Parse(UAC_5)
                                                                + OP1E + OP2E + OPW1E + OPW2E + English + OPV1E + OPV2E + R0E0 + 8);
                                                }
                                        }

                                // All five UAC characters must be the nines complement of the
                                // chosen install-code digits; for example, an install-code digit 3
                                // needs UAC 6. This ties a registration code to one install code.
                                if ((Int16.Parse(UAC_0) + Int16.Parse(Error4)) == 9 &&
                                    (Int16.Parse(UAC_1) + Int16.Parse(Error3)) == 9 &&
                                    (Int16.Parse(UAC_3) + Int16.Parse(Error2)) == 9 &&
                                    (Int16.Parse(UAC_4) + Int16.Parse(Error1)) == 9 &&
                                    (Int16.Parse(UAC_5) + Int16.Parse(error0)) == 9)
                                        {
                                        // Long codes need two checks. First kw25 must equal 9
                                        // minus kw20, and then the checksum must equal the
                                        // three-digit number kw8 kw15 kw20. For example, CheckSum
                                        // 125 needs kw8 1, kw15 2, kw20 5 and kw25 4.
                                        if (RegCode.Length > 23)
                                                {
                                                if (Int16.Parse(kw25) == 9 - Int16.Parse(kw20))
                                                        {
                                                        if (CheckSum == 100 * Int16.Parse(kw8) + 10 * Int16.Parse(kw15) + Int16.Parse(kw20))
                                                                {
                                                                result.Status = 1;		//This is valid Regular Edition
                                                                }
                                                        else
                                                                {
                                                                result.Status = 0;		//Full section keys are bad
                                                                }
                                                        }
                                                else
                                                        {
                                                        result.Status = 0;		//Partial section keys are bad
                                                        }
                                                }
                                        else if (Int16.Parse(RegCode.Substring(0, 1)) > 4
                                                && Int16.Parse(RegCode.Substring(0, 1)) <= 9) //treated as full 3 sections key
                                                {
                                                // Short codes with a first digit of 5 to 9 compare a
                                                // three-digit checksum, with no kw25 test.
                                                if (CheckSum == 100 * Int16.Parse(kw8) + 10 * Int16.Parse(kw15) + Int16.Parse(kw20))
                                                        {
                                                        result.Status = 1;			//This is valid Regular Edition
                                                        }
                                                else
                                                        {
                                                        result.Status = 0;			//Full section keys are bad
                                                        }
                                                }
                                        //treated as partial 2 sections key
                                        else if (CheckSum == 10 * Int16.Parse(kw8) + Int16.Parse(kw15))
                                                {
                                                // Short codes with a first digit of 1 to 4 compare
                                                // the two-digit value obtained from 100 minus the
                                                // capped sum.
                                                result.Status = 1;			//This is valid Regular Edition
                                                }
                                        else
                                                {
                                                result.Status = 0;			//Partial section keys are bad
                                                }
                                        }
                                else
                                        {
                                        // Any complement mismatch fails the code without any
                                        // checksum test.
                                        result.Status = 0;
                                        }

                                // UAC_2 came through GetDecimal, so it holds 0 to 15. A value
                                // below 3 fails the code even after every other check passed.
                                result.maxVersionNum = Int16.Parse(UAC_2);
                                if (result.maxVersionNum < 3) result.Status = 0; //minimum version num allowed is 3
                                // Weeks default to 0 and are filled only when bit 4 of English is
                                // set.
                                result.numOfWeeks = 0;

                                if ((English & 4) != 0)
                                        {
                                        // This is a six-bit count in which OPW2E supplies the low
                                        // four bits and the low two bits of OPW1E supply the high
                                        // bits. For example, OPW2E 5 and OPW1E 11 give 5 + 3 * 16
                                        // = 53, and the largest possible value is 15 + 48 = 63.
                                        result.numOfWeeks = (short)(OPW2E + (OPW1E & 3) * 16);
                                        }
                                // This must follow the weeks calculation, because OPW1E is reduced
                                // in place just below and its low bits would otherwise be lost.
                                result.OptionsEn = 0;	//reset
                                // Bits 4 and 8 of OPW1E form a level from 0 to 3, mapped as 1 to
                                // 1, 2 to 2 and 3 to 4, while 0 leaves OptionsEn at 0. For
                                // example, OPW1E 11 gives 8 / 4 = 2, so OptionsEn is 2.
                                OPW1E = (short)(OPW1E & 12);
                                OPW1E = (short)(OPW1E / 4);
                                if (OPW1E == 1)
                                        {
                                        result.OptionsEn = 1;
                                        }
                                if (OPW1E == 2)
                                        {
                                        result.OptionsEn = 2;
                                        }
                                if (OPW1E == 3)
                                        {
                                        result.OptionsEn = 4;
                                        }
                                //English -- Only Switch
                                short OESwict = (short)(English & 1);
                                // These scratch bits are reused for every nibble decoded below.
                                ushort b, c, d, e;
                                // With bit 1 of English set, OP1E's four bits go into OptionsEn in
                                // reversed order: bit 8 to 16, 4 to 32, 2 to 64 and 1 to 128. For
                                // example, OP1E 12 adds 16 + 32 = 48. These are ORed in above the
                                // level value, which uses only 1, 2 or 4.
                                if (OESwict != 0)
                                        {
                                        // Dividing the masked value by 8, 4 or 2 shifts each bit
                                        // down to 0 or 1.
                                        b = (ushort)((OP1E & 8) / 8);
                                        c = (ushort)((OP1E & 4) / 4);
                                        d = (ushort)((OP1E & 2) / 2);
                                        e = (ushort)((OP1E & 1));
                                        }
                                else
                                        {
                                        b = 0;
                                        c = 0;
                                        d = 0;
                                        e = 0;
                                        }
                                result.OptionsEn |= (ushort)(b * 16);
                                result.OptionsEn |= (ushort)(c * 32);
                                result.OptionsEn |= (ushort)(d * 64);
                                result.OptionsEn |= (ushort)(e * 128);
                                //Francais -- Only Switch
                                short OFSwict = (short)(English & 2);
                                // Bit 2 of English does the same for OP2E, into 256, 512, 1024 and
                                // 2048, again from the highest bit to the lowest value.
                                if (OFSwict != 0)
                                        {
                                        b = (ushort)((OP2E & 8) / 8);
                                        c = (ushort)((OP2E & 4) / 4);
                                        d = (ushort)((OP2E & 2) / 2);
                                        e = (ushort)((OP2E & 1));
                                        }
                                else
                                        {
                                        b = 0;
                                        c = 0;
                                        d = 0;
                                        e = 0;
                                        }
                                result.OptionsEn |= (ushort)(b * 256);
                                result.OptionsEn |= (ushort)(c * 512);
                                result.OptionsEn |= (ushort)(d * 1024);
                                result.OptionsEn |= (ushort)(e * 2048);


                                //SpecialEn
                                result.SpecialEn = 0;
                                // From here, each nibble uses its low bit as a switch and its
                                // upper three bits as flags in natural order: bit 2 gives the
                                // first flag, 4 the second and 8 the third. For example, OPV1E 11
                                // has the switch on and bits 2 and 8 set, giving SpecialEn 1 + 4 =
                                // 5.
                                OESwict = (short)(OPV1E & 1);
                                if (OESwict != 0)
                                        {
                                        b = (ushort)((OPV1E & 2) / 2);
                                        c = (ushort)((OPV1E & 4) / 4);
                                        d = (ushort)((OPV1E & 8) / 8);

                                        }
                                else
                                        {
                                        b = 0;
                                        c = 0;
                                        d = 0;
                                        }
                                // SpecialEn was reset to 0 just above, so it ends up holding only
                                // these three bits, a value from 0 to 7.
                                result.SpecialEn |= (ushort)(b);
                                result.SpecialEn |= (ushort)(c * 2);
                                result.SpecialEn |= (ushort)(d * 4);
                                //OPV2E
                                OFSwict = (short)(OPV2E & 1);
                                // OPV2E fills Collections bits 1, 2 and 4. Collections is only
                                // ORed into and never reset here, so it builds on the value the
                                // new RegCodeInfo starts with.
                                if (OFSwict != 0)
                                        {
                                        b = (ushort)((OPV2E & 2) / 2);
                                        c = (ushort)((OPV2E & 4) / 4);
                                        d = (ushort)((OPV2E & 8) / 8);
                                        }
                                else
                                        {
                                        b = 0;
                                        c = 0;
                                        d = 0;
                                        }
                                result.Collections |= (ushort)(b);
                                result.Collections |= (ushort)(c * 2);
                                result.Collections |= (ushort)(d * 4);

                                //R0E0
                                OESwict = (short)(R0E0 & 1);
                                // R0E0 fills Collections bits 8, 16 and 32.
                                if (OESwict != 0)
                                        {
                                        b = (ushort)((R0E0 & 2) / 2);
                                        c = (ushort)((R0E0 & 4) / 4);
                                        d = (ushort)((R0E0 & 8) / 8);
                                        }
                                else
                                        {
                                        b = 0;
                                        c = 0;
                                        d = 0;
                                        }
                                result.Collections |= (ushort)(b * 8);
                                result.Collections |= (ushort)(c * 16);
                                result.Collections |= (ushort)(d * 32);

                                //R1E2
                                OFSwict = (short)(R1E2 & 1);
                                // R1E2 fills Collections bits 64, 128 and 256.
                                if (OFSwict != 0)
                                        {
                                        b = (ushort)((R1E2 & 2) / 2);
                                        c = (ushort)((R1E2 & 4) / 4);
                                        d = (ushort)((R1E2 & 8) / 8);
                                        }
                                else
                                        {
                                        b = 0;
                                        c = 0;
                                        d = 0;
                                        }
                                result.Collections |= (ushort)(b * 64);
                                result.Collections |= (ushort)(c * 128);
                                result.Collections |= (ushort)(d * 256);

                                //R1E1
                                OFSwict = (short)(R1E1 & 1);
                                // R1E1 fills Collections bits 512, 1024 and 2048.
                                if (OFSwict != 0)
                                        {
                                        b = (ushort)((R1E1 & 2) / 2);
                                        c = (ushort)((R1E1 & 4) / 4);
                                        d = (ushort)((R1E1 & 8) / 8);
                                        }
                                else
                                        {
                                        b = 0;
                                        c = 0;
                                        d = 0;
                                        }
                                result.Collections |= (ushort)(b * 512);
                                result.Collections |= (ushort)(c * 1024);
                                result.Collections |= (ushort)(d * 2048);

                                //R1E0
                                OFSwict = (short)(R1E0 & 1);
                                // R1E0 fills Collections bits 4096, 8192 and 16384, so the five
                                // nibbles give fifteen Collections bits in all.
                                if (OFSwict != 0)
                                        {
                                        b = (ushort)((R1E0 & 2) / 2);
                                        c = (ushort)((R1E0 & 4) / 4);
                                        d = (ushort)((R1E0 & 8) / 8);
                                        }
                                else
                                        {
                                        b = 0;
                                        c = 0;
                                        d = 0;
                                        }
                                result.Collections |= (ushort)(b * 4096);
                                result.Collections |= (ushort)(c * 8192);
                                result.Collections |= (ushort)(d * 16384);
                                }

                        // For versions 2 and 3 the flag fields stay as their branches set them.
                        // Only the scrambled branch decodes SpecialEn and Collections.
                        return result;
                        }

                /// <summary>
                /// Reads the registration code saved under the current-user hive. An empty string
                /// means none is stored there.
                /// </summary>
                public string GetRegCode()
                        {
                        return GetRegCodeFromReg(Enums.StoredRegType.CurrentUser);
                        }

                /// <summary>
                /// Performs the same read from the local-machine hive, using the same subkey and
                /// names.
                /// </summary>
                public string GetRegCodePre6_4()
                        {
                        return GetRegCodeFromReg(Enums.StoredRegType.LocalMachine);
                        }

                /// <summary>
                /// Rebuilds the registration code from the numbered values written by SaveRegCode
                /// under the RegCode subkey. When name 101 holds Yes, which SaveRegCode always
                /// writes, all 24 code characters are read back into the six-group, 29-character
                /// form. Otherwise the first character decides how many groups are rebuilt.
                /// </summary>
                private string GetRegCodeFromReg(Enums.StoredRegType RegistryType)
                        {
                        string strUAC4, strUAC5, strUAC6, strUAC7;
                        string strUAC26, strUAC27, strUAC28, strUAC29;
                        string strUAC42, strUAC43, strUAC44, strUAC45;
                        string strUAC58, strUAC59, strUAC60, strUAC61;

                        string strSA, strTextVersion, strTimesled, strSO;

                        string strBoth, strMajor, strMinor, strFree;

                        bool FreeStatus;
                        string strReturn = "";
                        string currKey = @"Software\QuabeLix_v5\RegCode\";

                        RegistryKey rootKey;

                        if (RegistryType == Enums.StoredRegType.CurrentUser) rootKey = Registry.CurrentUser;
                        else rootKey = Registry.LocalMachine;

                        // Name 1 marks presence only. Without it the empty string is returned.
                        if (UtilsPref.getKey(rootKey, currKey, "1", null) != null)
                                {
                                // Names 18 and 19, 27 and 28, 33 and 34, 41 and 42, 49 and 50, 64
                                // and 65, 70 and 71, 83 and 84, and 95 and 96 hold pairs of code
                                // characters. For example, name 19 holds index 0 and name 18 holds
                                // index 15.
                                strUAC4 = UtilsPref.getKey(rootKey, currKey, "18", "X").ToString();
                                strUAC5 = UtilsPref.getKey(rootKey, currKey, "19", "X").ToString();
                                strUAC6 = UtilsPref.getKey(rootKey, currKey, "27", "X").ToString();
                                strUAC7 = UtilsPref.getKey(rootKey, currKey, "28", "X").ToString();

                                strUAC26 = UtilsPref.getKey(rootKey, currKey, "33", "X").ToString();
                                strUAC27 = UtilsPref.getKey(rootKey, currKey, "34", "X").ToString();
                                strUAC28 = UtilsPref.getKey(rootKey, currKey, "41", "X").ToString();
                                strUAC29 = UtilsPref.getKey(rootKey, currKey, "42", "X").ToString();

                                strUAC42 = UtilsPref.getKey(rootKey, currKey, "49", "X").ToString();
                                strUAC43 = UtilsPref.getKey(rootKey, currKey, "50", "X").ToString();
                                strUAC44 = UtilsPref.getKey(rootKey, currKey, "64", "X").ToString();
                                strUAC45 = UtilsPref.getKey(rootKey, currKey, "65", "X").ToString();

                                strUAC58 = UtilsPref.getKey(rootKey, currKey, "70", "X").ToString();
                                strUAC59 = UtilsPref.getKey(rootKey, currKey, "71", "X").ToString();
                                strUAC60 = UtilsPref.getKey(rootKey, currKey, "83", "X").ToString();
                                strUAC61 = UtilsPref.getKey(rootKey, currKey, "84", "X").ToString();

                                strSA = UtilsPref.getKey(rootKey, currKey, "95", "X").ToString();
                                strSO = UtilsPref.getKey(rootKey, currKey, "96", "X").ToString();

                                // Only the exact string Yes counts. ClearRegCode writes 0 here,
                                // which sends the rebuild to one of the shorter forms.
                                if (UtilsPref.getKey(rootKey, currKey, "101", "X").ToString() == "Yes") FreeStatus = true; else FreeStatus = false;

                                // Indexes 2, 3 and 25 to 28 are used only in the six-group form,
                                // so the shorter rebuilds leave them out.
                                strTextVersion = UtilsPref.getKey(rootKey, currKey, "109", "X").ToString();
                                strTimesled = UtilsPref.getKey(rootKey, currKey, "123", "X").ToString();
                                strBoth = UtilsPref.getKey(rootKey, currKey, "128", "X").ToString();
                                strMajor = UtilsPref.getKey(rootKey, currKey, "134", "X").ToString();
                                strMinor = UtilsPref.getKey(rootKey, currKey, "141", "X").ToString();
                                strFree = UtilsPref.getKey(rootKey, currKey, "147", "X").ToString();
                                // The six-group rebuild joins indexes 0 to 3, 5 to 8, 10 to 13, 15
                                // to 18, 20 to 23 and 25 to 28 with dashes between them, giving
                                // back exactly what SaveRegCode was given.
                                if (FreeStatus)
                                        strReturn = strUAC5 + strUAC7 + strTextVersion + strTimesled +
                                                   "-" + strUAC27 + strUAC29 + strUAC43 + strUAC45 +
                                                   "-" + strUAC59 + strUAC60 + strUAC61 + strSO +
                                                   "-" + strUAC4 + strUAC6 + strUAC26 + strUAC28 +
                                                   "-" + strUAC42 + strUAC44 + strUAC58 + strSA +
                                                   "-" + strBoth + strMajor + strMinor + strFree;
                                else if (Int32.Parse(strUAC5) > 4)
                                        strReturn = strUAC5 + strUAC7 +
                                                   "-" + strUAC27 + strUAC29 + strUAC43 + strUAC45 +
                                                   "-" + strUAC59 + strUAC60 + strUAC61 + strSO +
                                                   "-" + strUAC4 + strUAC6 + strUAC26 + strUAC28 +
                                                   "-" + strUAC42 + strUAC44 + strUAC58 + strSA;
                                else if (Int32.Parse(strUAC5) > 0)
                                        strReturn = strUAC5 + strUAC7 +
                                                   "-" + strUAC27 + strUAC29 + strUAC43 + strUAC45 +
                                                   "-" + strUAC59 + strUAC60 + strUAC61 + strSO +
                                                   "-" + strUAC4 + strUAC6 + strUAC26 + strUAC28;
                                else
                                        strReturn = strUAC5 + strUAC7 +
                                                   "-" + strUAC27 + strUAC29 + strUAC43 + strUAC45 +
                                                   "-" + strUAC59 + strUAC60 + strUAC61 + strSO;
                                }
                        // Without Yes, a first character of 5 or more gives five groups, 1 to 4
                        // gives four and 0 gives three. For example, after ClearRegCode every
                        // value is 0, so the result is 00-0000-0000, which VerifyRegCode rejects
                        // because version 0 matches no branch.
                        return strReturn;
                        }

                /// <summary>
                /// Stores a registration code under the current-user RegCode subkey as 150 numbered
                /// values. Of these, 24 carry code characters, name 60 holds the special-option
                /// flags, 101 holds Yes, and the rest get random digits. The code must have at
                /// least 29 characters because index 28 is read. The dash positions 4, 9, 14, 19
                /// and 24 are not stored.
                /// </summary>
                public void SaveRegCode(string RegCode)
                        {
                        string currKey = @"Software\QuabeLix_v5\RegCode\";

                        RegistryKey rootKey = Registry.CurrentUser;

                        // Name 1 is the presence marker that GetRegCodeFromReg checks before
                        // reading anything else.
                        UtilsPref.addKey(rootKey, currKey, "1", GetRandow());
                        for (int k = 2; k <= 17; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "18", RegCode.Substring(15, 1));
                        UtilsPref.addKey(rootKey, currKey, "19", RegCode.Substring(0, 1));
                        for (int k = 20; k <= 26; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "27", RegCode.Substring(16, 1));
                        UtilsPref.addKey(rootKey, currKey, "28", RegCode.Substring(1, 1));
                        for (int k = 29; k <= 32; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "33", RegCode.Substring(17, 1));
                        UtilsPref.addKey(rootKey, currKey, "34", RegCode.Substring(5, 1));
                        for (int k = 35; k <= 40; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "41", RegCode.Substring(18, 1));
                        UtilsPref.addKey(rootKey, currKey, "42", RegCode.Substring(6, 1));
                        for (int k = 43; k <= 48; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "49", RegCode.Substring(20, 1));
                        UtilsPref.addKey(rootKey, currKey, "50", RegCode.Substring(7, 1));
                        for (int k = 51; k <= 59; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        // Fills name 60 with the current special-option flags, in the slot left
                        // between random names 51 to 59 and name 61.
                        StoreSpeclRegVal();

                        UtilsPref.addKey(rootKey, currKey, "61", GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "62", GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "63", GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "64", RegCode.Substring(21, 1));
                        UtilsPref.addKey(rootKey, currKey, "65", RegCode.Substring(8, 1));
                        for (int k = 66; k <= 69; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "70", RegCode.Substring(22, 1));
                        UtilsPref.addKey(rootKey, currKey, "71", RegCode.Substring(10, 1));
                        for (int k = 72; k <= 82; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "83", RegCode.Substring(11, 1));
                        UtilsPref.addKey(rootKey, currKey, "84", RegCode.Substring(12, 1));
                        for (int k = 85; k <= 94; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "95", RegCode.Substring(23, 1));

                        UtilsPref.addKey(rootKey, currKey, "96", RegCode.Substring(13, 1));
                        for (int k = 97; k <= 100; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        // Marks the stored code as six-group, so GetRegCodeFromReg rebuilds all 29
                        // characters.
                        UtilsPref.addKey(rootKey, currKey, "101", "Yes");
                        for (int k = 102; k <= 108; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "109", RegCode.Substring(2, 1));
                        for (int k = 110; k <= 122; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());

                        UtilsPref.addKey(rootKey, currKey, "123", RegCode.Substring(3, 1));

                        for (int k = 124; k <= 127; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "128", RegCode.Substring(25, 1));

                        for (int k = 129; k <= 133; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "134", RegCode.Substring(26, 1));

                        for (int k = 135; k <= 140; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "141", RegCode.Substring(27, 1));

                        for (int k = 142; k <= 146; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());
                        UtilsPref.addKey(rootKey, currKey, "147", RegCode.Substring(28, 1));

                        // Names 148 to 150 are filler that GetRegCodeFromReg does not read.
                        for (int k = 148; k <= 150; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), GetRandow());



                        }

                //Store information on special options
                public void StoreSpeclRegVal()
                        {

                        string currKey = @"Software\QuabeLix_v5\RegCode\";
                        RegistryKey rootKey = Registry.CurrentUser;
                        // Bit 1 holds LaPiEnabled and bit 2 holds AnimationEnabled. For example,
                        // both on gives 3, which is stored as a decimal string.
                        System.UInt16 speclregval = 0;

                        if (App_Manager.BigBoss.LaPiEnabled)
                                speclregval |= 1;
                        if (App_Manager.BigBoss.AnimationEnabled)
                                speclregval |= 0x2;

                        // Writes only name 60, so it can run on its own to update the flags
                        // without touching the stored code.
                        UtilsPref.addKey(rootKey, currKey, "60", speclregval.ToString());
                        }

                //Retrieve information on special options
                public void GetSpeclRegVal()
                        {
                        string strspeclval;
                        string currKey = @"Software\QuabeLix_v5\RegCode\";

                        RegistryKey rootKey = Registry.CurrentUser;

                        // X is the fallback for a missing value, and in that case both flags keep
                        // their current values.
                        strspeclval = UtilsPref.getKey(rootKey, currKey, "60", "X").ToString();
                        if (strspeclval != "X")
                                {
                                // Bits 1 and 2 of the stored number map back to the two flags. For
                                // example, 2 sets LaPiEnabled to false and AnimationEnabled to
                                // true.
                                App_Manager.BigBoss.LaPiEnabled = ((Int16.Parse(strspeclval) & 1) == 1);

                                App_Manager.BigBoss.AnimationEnabled = ((Int16.Parse(strspeclval) & 2) == 2);
                                }
                        }

                /// <summary>
                /// Removes the whole RegCode subkey through UtilsPref.delSubKey, after which
                /// GetRegCode finds no name 1 and returns the empty string.
                /// </summary>
                public void DelRegCode(Enums.StoredRegType RegistryType)
                        {
                        RegistryKey rootKey;
                        string currKey = @"Software\QuabeLix_v5\RegCode\";
                        // The current-user hive is used whatever RegistryType holds.
                        rootKey = Registry.CurrentUser;

                        QuabeLix.Utils.UtilsPref.delSubKey(rootKey, currKey);
                        }

                /// <summary>
                /// Overwrites names 1 to 150 with 0 instead of deleting them. Name 1 therefore
                /// still exists, and GetRegCodeFromReg returns a three-group string of zeros, which
                /// fails verification. Name 60 also becomes 0, so the next GetSpeclRegVal turns
                /// both special flags off.
                /// </summary>
                public void ClearRegCode()
                        {
                        string currKey = @"Software\QuabeLix_v5\RegCode\";
                        RegistryKey rootKey = Registry.CurrentUser;

                        for (int k = 1; k <= 150; k++) UtilsPref.addKey(rootKey, currKey, k.ToString(), "0");
                        }

                #region Global Functions

                /// <summary>
                /// Returns one random decimal digit from 0 to 8 as a string, used as filler for the
                /// decoy registry names.
                /// </summary>
                private string GetRandow()
                        {
                        Random rnd = new Random();
                        return rnd.Next(0, 9).ToString();
                        }

                /// <summary>
                /// Queries WMI for Win32_Processor MaxClockSpeed, in MHz, and returns the first
                /// processor's value. If no processor is listed or any exception occurs, such as
                /// WMI being unavailable, it returns 0, which GenInstallCode treats as unknown.
                /// </summary>
                private int getCPU()
                        {
                        int cpuSpeed;

                        try
                                {
                                System.Management.ManagementObjectSearcher searcher;
                                searcher = new System.Management.ManagementObjectSearcher("Select MaxClockSpeed from Win32_Processor");

                                foreach (System.Management.ManagementObject item in searcher.Get())
                                        {
                                        cpuSpeed = Int32.Parse(item.GetPropertyValue("MaxClockSpeed").ToString());
                                        return Convert.ToInt32(cpuSpeed);
                                        }
                                }
                        catch (System.Exception)
                                {
                                }
                        return 0;
                        }

                /// <summary>
                /// Turns one character into its value. Hex letters A to F in either case give 10 to
                /// 15, and X gives 0, so missing registry values read as zero. Anything else goes
                /// to Int16.Parse, which throws on non-numeric text and passes a multi-digit string
                /// through whole.
                /// </summary>
                private short GetDecimal(string Alpha)
                        {
                        if (Alpha == "A" || Alpha == "a") return 10;
                        else if (Alpha == "B" || Alpha == "b") return 11;
                        else if (Alpha == "C" || Alpha == "c") return 12;
                        else if (Alpha == "D" || Alpha == "d") return 13;
                        else if (Alpha == "E" || Alpha == "e") return 14;
                        else if (Alpha == "F" || Alpha == "f") return 15;
                        else if (Alpha == "X" || Alpha == "x") return 0;
                        else
                                return Int16.Parse(Alpha);
                        }

                #endregion
                }
        }
