/*
 * Round-trip tests for XmlPersistence. Each test writes a value to one fixed file, reads it back
 * with the same encryption flag and compares the result with the original. TearDown deletes the
 * file after every test.
 */
#region Using Directives

using Zallelia.Mynos.Util;
using SharpUnit;
using System.IO;
using Zallelia.Mynos.Collections;

#endregion

namespace Zallelia.Mynos.Tests
{
    public class XMLSerializationTest : MynosTestCase
    {
        #region Fields

        /// <summary>
        /// A relative path, resolved against the working directory; File.Delete does not throw if
        /// the file is absent.
        /// </summary>
        private const string OutputFileName = "UnitTest.xml";

        #endregion

        #region Public Methods

        public override void TearDown()
        {
            base.TearDown();

            File.Delete(OutputFileName);
        }

        [UnitTest]
        public void TestXmlPersistence()
        {
            string test = "test";
            string result = WriteAndRead(test, false);
            Assert.Equal(test, result);
        }

        [UnitTest]
        public void TestXmlPersistenceEncryption()
        {
            string test = "test";
            string result = WriteAndRead(test, true);
            Assert.Equal(test, result);
        }

        [UnitTest]
        public void TestSerializableDictionary()
        {
            // Reads the value back by key, so the key and the value must both survive the round
            // trip.
            SerializableDictionary<string, int> test = new SerializableDictionary<string, int>();
            test.Add("one", 1);
            SerializableDictionary<string, int> result = WriteAndRead(test, false);
            Assert.Equal(1, result["one"]);
        }

        #endregion

        /// <summary>
        /// Passes the same encrypt flag to the write and the read, so an encrypted file is never
        /// read as plain XML.
        /// </summary>
        private T WriteAndRead<T>(T data, bool encrypt)
        {
            XmlPersistence.WriteXmlToFile(OutputFileName, data, encrypt);
            return XmlPersistence.ReadXmlFromFile<T>(OutputFileName, encrypt);
        }
    }
}
