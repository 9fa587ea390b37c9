/*
 * Runs self-checks when the component starts: it decodes and re-encodes a JSON sample through
 * Json, hashes the same nine ASCII digits in chunks and in one pass with SHA256, and round-trips a
 * nested GGSyncObject through WriteToJson and ReadFromJson. Each check compares a result with a
 * hard-coded expectation and reports PASSED through Debug.Log or FAILED, mostly through
 * Debug.LogError, so results appear only in the Unity console. In the sync suite, the JSON written
 * from one object is read back into a fresh Test_SyncData, so its decode checks depend on the
 * encode step before them. Test_Boxing is a small experiment that stores values and wrappers in an
 * object-valued dictionary.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BrataRen.MergeDragons;
using SRF;
using UnityEngine;

public class GGSyncObject_TestBehaviour : MonoBehaviour
{
    /// <summary>
    /// Unity calls Start once, before the component's first Update. The suites run in this order
    /// and nothing here catches exceptions, so a missing key or a failed unboxing cast in the
    /// Test_MiniJson constructor ends Start before the hash and sync suites run.
    /// </summary>
    void Start()
    {
        Test_MiniJson.RunTest_Encoding();
        Test_Hash.RunTest_Sha256();
        Test_GGSyncData.TestSyncData();
    }

    /// <summary>
    /// Parses a fixed JSON sample and copies its members into typed fields, so RunTest_Encoding can
    /// compare each one with its expected value.
    /// </summary>
    class Test_MiniJson
    {
        Dictionary<string, object> root;
        List<object> array;
        Obj obj;
        string str;
        string unicode;
        int _int;
        float _float;
        bool b;

        /// <summary>
        /// Indexing root throws KeyNotFoundException if a key is absent. The int, float and bool
        /// casts unbox, so each succeeds only if Json boxed that value as exactly that type. The
        /// as-casts to List and string yield null instead of throwing.
        /// </summary>
        Test_MiniJson(string jsonString)
        {
            root = Json.Deserialize(jsonString) as Dictionary<string, object>;

            array = root["array"] as List<object>;
            str = root["str"] as string;
            // The nested object is turned back into text and then parsed again by Obj, so this
            // field also exercises a serialize-then-deserialize round trip of a sub-object.
            obj = new Obj(Json.Serialize(root["obj"]));
            unicode = root["unicode"] as string;
            _int = (int) root["int"];
            _float = (float) root["float"];
            b = (bool) root["b"];
        }

        public static void RunTest_IntKeys()
        {
            Debug.Log(" ===== START TEST: Does MiniJson support int keys? =====");
            string jsonString = "{ 1: [1.44,2,3,\"hello\",15], 2: {\"key1\":\"value1\", \"key2\":256}, 3: \"The quick brown fox \\\"jumps\\\" over the lazy dog \" }";
            // The keys 1, 2 and 3 are unquoted, which standard JSON does not allow. A null result,
            // from either the parser or the as-cast, is taken to mean that int keys are
            // unsupported.
            var root = Json.Deserialize(jsonString) as Dictionary<string, object>;
            if (root == null)
            {
                Debug.LogWarning("FAILED: MiniJSON does NOT support int keys.");
            }
            else
            {
                Debug.Log("PASSED: MiniJSON supports int keys!");
            }
            Debug.Log(" ===== END TEST: Does MiniJson support int keys? =====");
        }

        public static void RunTest_Encoding()
        {
            Debug.Log(" ===== START TEST: MiniJson Encoding =====");
            // The sample covers an array that mixes numbers with a string, a nested object,
            // escaped quotes, non-ASCII text, an int, a float, a bool and a null. The "null"
            // member is never copied into a field, but it does take part in the re-encode check.
            string jsonString = "{ \"array\": [1.44,2,3,\"hello\",15], \"obj\": {\"key1\":\"value1\", \"key2\":256}, \"str\": \"The quick brown fox \\\"jumps\\\" over the lazy dog.\", \"unicode\": \"ぁ Menú sesión\", \"int\": 65536, \"float\": 3.1415926, \"b\": true, \"null\": null }";
            var data = new Test_MiniJson(jsonString);

            int expectedInt = 65536;
            if (data._int == expectedInt)
            {
                Debug.Log("decode int: PASSED!");
            }
            else
            {
                Debug.LogError("decode int: FAILED!");
            }

            float expectedFloat = 1.44f;
            // The first array element, 1.44, must come back boxed as a float for this unboxing
            // cast to work. A double or any other box throws InvalidCastException and ends the
            // suite.
            if ((float)data.array[0] == expectedFloat)
            {
                Debug.Log("decode float: PASSED!");
            }
            else
            {
                Debug.LogError("decode float: FAILED!");
            }

            string expectedString = "The quick brown fox \"jumps\" over the lazy dog.";
            if (data.str == expectedString)
            {
                Debug.Log("decode string: PASSED!");
            }
            else
            {
                Debug.LogError("decode string: FAILED!");
            }

            string expectedUnicode = "ぁ Menú sesión";
            if (data.unicode == expectedUnicode)
            {
                Debug.Log("decode unicode: PASSED!");
            }
            else
            {
                Debug.LogError("decode unicode: FAILED!");
            }

            int expectedNestedInt = 256;
            if (data.obj.key2 == expectedNestedInt)
            {
                Debug.Log("decode nested int: PASSED!");
            }
            else
            {
                Debug.LogError("decode nested int: FAILED!");
            }

            //  re-encode json
            string result = Json.Serialize(data.root);
            Debug.Log(result);
            // The expected output is the input with insignificant whitespace removed and members
            // in source order. The check therefore passes only if serialization keeps insertion
            // order and writes 1.44, 3.1415926 and 65536 with the same digits.
            string expected = "{\"array\":[1.44,2,3,\"hello\",15],\"obj\":{\"key1\":\"value1\",\"key2\":256},\"str\":\"The quick brown fox \\\"jumps\\\" over the lazy dog.\",\"unicode\":\"ぁ Menú sesión\",\"int\":65536,\"float\":3.1415926,\"b\":true,\"null\":null}";
            Debug.Log(expected);
            if (result == expected)
            {
                Debug.Log("re-encode json: PASSED!");
            }
            else
            {
                Debug.LogError("re-encode json: FAILED!");
            }

            Debug.Log(" ===== END TEST: MiniJson Encoding =====");
        }

        class Obj
        {
            public string key1;
            public int key2;

            /// <summary>
            /// key1 is read with as, giving null if it is absent or not a string. key2 is unboxed,
            /// which for the sample's 256 requires an int box.
            /// </summary>
            public Obj(string jsonString)
            {
                var root = Json.Deserialize(jsonString) as Dictionary<string, object>;
                key1 = root["key1"] as string;
                key2 = (int)root["key2"];
            }
        }
    }

    static class Test_Hash
    {

        /// <summary>
        /// Checks incremental hashing. Feeding "123", "456" and "789" through TransformBlock and
        /// TransformFinalBlock must give the same digest as hashing "123456789" at once, so both
        /// blocks compare against one expected Base64 string.
        /// </summary>
        public static void RunTest_Sha256()
        {
            Debug.Log(" ===== START TEST: SHA256 Hash =====");
            string expected = "FeKw08M4keuw8e9gnsQZQgwg4yDOlMZfvIwzEkSOsiU=";
            using (SHA256 bcrypt = SHA256.Create())
            {
                byte[] b1 = ASCIIEncoding.ASCII.GetBytes("123");
                byte[] b2 = ASCIIEncoding.ASCII.GetBytes("456");
                byte[] b3 = ASCIIEncoding.ASCII.GetBytes("789");

                // Passing the input array as the output buffer copies each chunk onto itself. Only
                // the running hash state matters here.
                bcrypt.TransformBlock(b1, 0, b1.Length, b1, 0);
                bcrypt.TransformBlock(b2, 0, b2.Length, b2, 0);
                bcrypt.TransformFinalBlock(b3, 0, b3.Length);

                // Hash holds the digest only after TransformFinalBlock has finished the
                // computation.
                string result = Convert.ToBase64String(bcrypt.Hash);
                Debug.Log(result);
                if (result == expected)
                {
                    Debug.Log("multi-hash: PASSED!");
                }
                else
                {
                    Debug.LogError("multi-hash: FAILED!");
                }
            }

            using (SHA256 bcrypt = SHA256.Create())
            {
                byte[] data = ASCIIEncoding.ASCII.GetBytes("123456789");

                // TransformFinalBlock on its own hashes the whole buffer and finalizes, so no
                // TransformBlock call is needed for the single-shot case.
                bcrypt.TransformFinalBlock(data, 0, data.Length);

                string result = Convert.ToBase64String(bcrypt.Hash);
                Debug.Log(result);
                if (result == expected)
                {
                    Debug.Log("single-hash: PASSED!");
                }
                else
                {
                    Debug.LogError("single-hash: FAILED!");
                }
            }
            Debug.Log(" ===== END TEST: SHA256 Hash =====");
        }
    }

    /// <summary>
    /// A derived type with no state of its own, used as the requested type for GetSyncObject and as
    /// the target of ReadFromJson.
    /// </summary>
    class Test_SyncData: GGSyncObject
    {
        /// <summary>
        /// Names the integer keys the sync suite uses. GetKey(Keys.TestNested) casts to 3 and
        /// returns "3", which matches the "3" member of the expected JSON. TestMissing maps to 4,
        /// the key the missing-value check reads.
        /// </summary>
        public enum Keys
        {
            TestInt,
            TestFloat,
            TestBool,
            TestNested,
            TestMissing
        }

        public Test_SyncData() : base()
        {
        }

        public static string GetKey(Keys key)
        {
            return ((int)key).ToString();
        }
    }

    static class Test_GGSyncData
    {
        public static void TestSyncData()
        {
            Debug.Log(" ===== START TEST: GGSyncData =====");
            var data = new GGSyncObject();

            //--------------------------
            // SERIALIZE
            //--------------------------

            //  construct data
            data.SetValue(0, 3);
            data.SetValue(1, 3.14159f);
            data.SetValue(2, true);
            var data1 = new GGSyncObject();
            data1.SetValue(0, 345);
            data1.SetValue(1, 7.89f);
            data1.SetValue(2, true);
            // data1 is stored under key 3 as a child object, and WriteToJson emits it as a nested
            // JSON object.
            data.SetValue(3, data1);

            //  test int
            int expectedInt = 3;
            int resultInt = data.GetInt(0);
            if (resultInt == expectedInt)
            {
                Debug.Log("int: PASSED!");
            }
            else
            {
                Debug.LogError("int: FAILED!  expected=" + expectedInt + "  result=" + resultInt);
            }

            //  test float
            float expectedFloat = 3.14159f;
            float resultFloat = data.GetFloat(1);
            if (resultFloat == expectedFloat)
            {
                Debug.Log("float: PASSED!");
            }
            else
            {
                Debug.LogError("float: FAILED!  expected=" + expectedFloat + "  result=" + resultFloat);
            }

            //  test bool
            bool expectedBool = true;
            bool resultBool = data.GetBool(2);
            if (resultBool == expectedBool)
            {
                Debug.Log("bool: PASSED!");
            }
            else
            {
                Debug.LogError("bool: FAILED!  expected=" + expectedBool + "  result=" + resultBool);
            }

            //  test invalid key
            try
            {
                // Key 4 is never set. The check expects GetInt to return 0 rather than throw, and
                // any exception is reported as a failure.
                var missingValue = data.GetInt(4);
                int expectedMissingValue = 0;
                if (missingValue == expectedMissingValue)
                {
                    Debug.Log("missing value: PASSED!");
                }
                else
                {
                    Debug.Log("missing value: FAILED!");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("missing value: FAILED!  Exception caught: " + e.Message);
            }

            //  test nested sync object
            var nested = data.GetSyncObject<Test_SyncData>(3);
            int nestedExpectedInt = 345;
            // data1 was stored as a plain GGSyncObject but is requested here as Test_SyncData, so
            // these three checks show what GetSyncObject<T> yields for a different requested type.
            int nestedResultInt = nested.GetInt(0);
            if (nestedResultInt == nestedExpectedInt)
            {
                Debug.Log("nested int: PASSED!");
            }
            else
            {
                Debug.LogError("nested int: FAILED!  expected=" + nestedExpectedInt + "  result=" + nestedResultInt);
            }
            float nestedExpectedFloat = 7.89f;
            float nestedResultFloat = nested.GetFloat(1);
            if (nestedResultFloat == nestedExpectedFloat)
            {
                Debug.Log("nested float: PASSED!");
            }
            else
            {
                Debug.LogError("nested float: FAILED!  expected=" + nestedExpectedFloat + "  result=" + nestedResultFloat);
            }
            bool nestedExpectedBool = true;
            bool nestedResultBool = nested.GetBool(2);
            if (nestedResultBool == nestedExpectedBool)
            {
                Debug.Log("nested bool: PASSED!");
            }
            else
            {
                Debug.LogError("nested bool: FAILED!  expected=" + nestedExpectedBool + "  result=" + nestedResultBool);
            }

            //  log json result
            string jsonString = data.WriteToJson();
            Debug.Log(jsonString);

            // Keys appear as the decimal strings of the ints passed to SetValue, in insertion
            // order. The floats must print as 3.14159 and 7.89 with no extra digits.
            string jsonExpected = "{\"0\":3,\"1\":3.14159,\"2\":true,\"3\":{\"0\":345,\"1\":7.89,\"2\":true}}";
            if (jsonString == jsonExpected)
            {
                Debug.Log("json encoding: PASSED!");
            }
            else
            {
                Debug.LogError("json encoding: FAILED!");
            }

            //--------------------------
            // DESERIALIZE
            //--------------------------
            var data2 = new Test_SyncData();
            // Reads the string just written rather than jsonExpected, so these decode checks run
            // on whatever WriteToJson produced, even if the encoding check failed.
            data2.ReadFromJson(jsonString);

            //  test int
            int expectedInt2 = 3;
            int resultInt2 = data2.GetInt(0);
            if (resultInt2 == expectedInt2)
            {
                Debug.Log("decoded int: PASSED!");
            }
            else
            {
                Debug.LogError("decoded int: FAILED!  expected=" + expectedInt2 + "  result=" + resultInt2);
            }

            //  test float
            float expectedFloat2 = 3.14159f;
            float resultFloat2 = data2.GetFloat(1);
            // Exact float equality holds only if the text 3.14159 parses back to the same
            // single-precision value that SetValue stored.
            if (resultFloat2 == expectedFloat2)
            {
                Debug.Log("decoded float: PASSED!");
            }
            else
            {
                Debug.LogError("decoded float: FAILED!  expected=" + expectedFloat2 + "  result=" + resultFloat2);
            }

            //  test bool
            bool expectedBool2 = true;
            bool resultBool2 = data2.GetBool(2);
            if (resultBool2 == expectedBool2)
            {
                Debug.Log("decoded bool: PASSED!");
            }
            else
            {
                Debug.LogError("decoded bool: FAILED!  expected=" + expectedBool2 + "  result=" + resultBool2);
            }

            //--------------------------
            // TEST ERRORS
            //--------------------------

            //  test invalid value
            try
            {
                // Key 0 holds the int 3, so GetFloat on it must throw InvalidCastException.
                // Returning normally counts as a failure.
                data.GetFloat(0);
                Debug.LogError("invalid value: FAILED!  expected InvalidCastException, got nothing.");
            }
            catch (InvalidCastException e)
            {
                Debug.Log("invalid value: PASSED!  Exception caught: " + e.Message);
            }
            catch (Exception e)
            {
                Debug.LogError("invalid value: FAILED!  expected InvalidCastException, received: " + e.Message);
            }

            Debug.Log(" ===== END TEST: GGSyncData =====");
        }
    }

    /// <summary>
    /// Stores the value 4 in several forms in one object-valued dictionary, to compare boxed values
    /// with wrapper objects.
    /// </summary>
    class Test_Boxing
    {
        public const int Format = 4;
        class SyncInt
        {
            public int value;
        }

        class Sync<T>
        {
            public T value { get; set; }
        }

        /// <summary>
        /// This is one shared static instance, so the entry added from it refers to that same
        /// object and sees any later change to its value.
        /// </summary>
        private static SyncInt SyncFormat = new SyncInt() { value = 4 };

        /// <summary>
        /// The dictionary is static and never cleared. A second call to RunTest_Boxing therefore
        /// calls Add on keys 0 to 5 again, and Dictionary.Add throws ArgumentException on the
        /// duplicate key.
        /// </summary>
        private static Dictionary<int, object> _dict = new Dictionary<int, object>();

        public Test_Boxing() {}

        public static void RunTest_Boxing(string w)
        {
            _dict.Add(0, 4);
            _dict.Add(1, new SyncInt() { value = 4 });
            _dict.Add(2, SyncFormat);
            int i = 4;
            _dict.Add(3, i);                      // -- boxed
            // When w is null, j has no value, and boxing it stores a null reference under key 4
            // rather than a boxed Nullable. Otherwise the boxed int 4 is stored.
            int? j = w != null ? 4 : (int?)null;
            _dict.Add(4, j);
            var o = new Sync<int>() { value = 4 };
            _dict.Add(5, o);

            // o1 is a new boxed copy of the int, while o2 refers to the same Sync<int> instance
            // that is stored under key 5.
            object o1 = o.value;
            object o2 = o;

            int v1 = (o2 as Sync<int>).value;
            if (_dict.TryGetValue(5, out var t))
            {
                // as gives null if entry 5 is not a Sync<int>, and ?? then falls back to 0, so
                // this line does not throw on a wrong type.
                int v3 = (t as Sync<int>)?.value ?? 0;
            }
        }
    }
}
