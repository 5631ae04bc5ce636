using System;
using System.Collections.Generic;
using System.IO;
using Zallelia.Mynos.Util;
using UnityEngine;

public class LocalizationBase
{
    public const char SeperatorCSVColumn = ';'; //Assignment of the Column Seperator use in the Loca csv
    public const char SeperatorComponentId = '|'; //When used the char | to seperate single ids in the csv, it will be replaced by the ; and needs to be treat back as seperator
    public const string ModifiChar = "“";  //Quote character used in the csv in place of a plain "
    public const string ToModifiChar = "\""; //Plain quote that replaces ModifiChar when reading the csv
    public const string MessageSemicolon = "Semicolons detected"; //Message in the CSV names that the text contains semicolons and in the clean up the will be replaced by their handle value (size of one csv resource )
    public const string MessageDoubleQuotes = "Double Quotes detected";//Message in the CSV names that the text contains double quotes and in the clean up the will be replaced by their handle value (size of one csv resource )

    /// <summary>
    /// Returns rows keyed by TextID, or null for an empty path. Files ending in ".myn" are
    /// decrypted before reading. Rows with fewer than 8 columns are skipped silently. A row that
    /// fails to parse is logged and skipped, and so is a duplicate TextID, because Dictionary.Add
    /// throws on it.
    /// </summary>
    public static Dictionary<int, LocaDataPackage> ReadLocaDataFromFile(string filePath)
    {
        // Column layout: 1 TextID, 2 comma-separated sources, 3 comma-separated special-char
        // flags, 4 message, 5 sound file, 6 sound path, 7 translation, and an optional 8
        // character. Column 0 is never read.
        int COLUMN_COUNT = 8;
        Dictionary<int, LocaDataPackage> locaData = new Dictionary<int, LocaDataPackage>();

        if (filePath != string.Empty)
        {
            Stream inputStream = null;
            StreamReader inputReader = null;

            try
            {
                inputStream = File.Open(filePath, FileMode.Open, FileAccess.Read);
                if (filePath.EndsWith(".myn")) inputStream = Encryption.Decrypt(inputStream);
                inputReader = new StreamReader(inputStream);

                // The header row is read and discarded.
                string headerLine = inputReader.ReadLine();

                int i = 1;
                while (!inputReader.EndOfStream)
                {
                    string line = inputReader.ReadLine();

                    // Splitting happens before any unescaping. A literal ';' in a translation
                    // therefore has to be stored as '|' and flagged in column 3.
                    var lineSplit = line.Split(SeperatorCSVColumn);
                    if (lineSplit.Length >= COLUMN_COUNT)
                    {
                        //Check for Special Chars
                        var SpecialCharInstruction = lineSplit[3].Split(',');
                       
                        foreach (var ins in SpecialCharInstruction)
                        {
                            if (ins == MessageSemicolon)//For the Semikolon 
                            {
                                // Every '|' in the translation column is turned back into ';', not
                                // only the escaped ones.
                                lineSplit[COLUMN_COUNT - 1] = lineSplit[COLUMN_COUNT - 1].Replace(SeperatorComponentId, SeperatorCSVColumn); //When used the char | to seperate single ids in the csv, it will be replaced by the ; and needs to be treat back as seperator
                            }
                            else if (ins == MessageDoubleQuotes)
                            {
                                lineSplit[COLUMN_COUNT - 1] = lineSplit[COLUMN_COUNT - 1].Replace(ModifiChar, ToModifiChar);
                            }
                        }


                        // i starts at 2 for the first data row, which matches the file line only
                        // while no short rows have been skipped.
                        i++;
                        try
                        {
                            
                            LocaDataPackage package = new LocaDataPackage();

                            package.TextID = int.Parse(lineSplit[1]);

                            var textSources = lineSplit[2].Split(',');
                            foreach (var textSource in textSources)
                            {
                                package.TextSources.Add(textSource);
                            }

                            package.Message = lineSplit[4];
                            package.SoundFile = lineSplit[5];
                            package.SoundFilePath = lineSplit[6];
                            package.TranslatedMessage = lineSplit[7];
                            package.Character = lineSplit.Length > COLUMN_COUNT ? lineSplit[COLUMN_COUNT] : string.Empty;

                            locaData.Add(package.TextID, package);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("Exception in reading line: " + i + "\n" + ex);
                        }
                    }
                }

                // Runs after all rows are read and undoes CSV quoting. For example, "say ""hi"""
                // becomes say "hi".
                foreach (var package in locaData.Values)
                {
                    if (package.TranslatedMessage.StartsWith("\"") && package.TranslatedMessage.EndsWith("\""))
                    {
                        package.TranslatedMessage = package.TranslatedMessage.Substring(1, package.TranslatedMessage.Length - 2);
                    }
                    package.TranslatedMessage = package.TranslatedMessage.Replace("\"\"", "\"");
                }

                return locaData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closing the reader also closes the stream it wraps.
                if (inputReader != null)
                {
                    inputReader.Close();
                }
            }
        }

        return null;
    }
}
