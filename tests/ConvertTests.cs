/*
 * Checks the conversion helpers on small in-memory inputs: DataTable to JSON and back, CSV files
 * to tables, value and text lists, class code rules, DES round trips and the lenient number,
 * boolean and date parsers. Table builds the two-row id and name table most tests share; its
 * columns are untyped, so every value is text and comes out quoted in JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;

namespace dbhelp.Tests
{
    public class ConvertTests
    {
        private static DataTable Table()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("id");
            dt.Columns.Add("name");
            dt.Rows.Add("1", "pen");
            dt.Rows.Add("2", "ink");
            return dt;
        }

        [Fact]
        public void JsonFromTableListAndObjects()
        {
            // With a name the rows are wrapped in an object under that key; without one the bare
            // array is returned, and an empty table gives an empty array.
            Assert.Equal("{\"goods\":[{\"id\":\"1\",\"name\":\"pen\"},{\"id\":\"2\",\"name\":\"ink\"}]}", JsonHelp.DataTableToJson("goods", Table()));
            Assert.Equal("[]", JsonHelp.DataTableToJson(new DataTable()));
            var list = new List<c_value_Text> { new c_value_Text("1", "pen") };
            // ListToJson writes every property of c_value_Text, including a MaxLength of 50 that
            // is never set here, while toJson_douhaofenge splits each entry at its comma into key
            // and value and adds no braces.
            Assert.Equal("{\"items\":[{\"Value\":\"1\",\"Text\":\"pen\",\"MaxLength\":\"50\"}]}", JsonHelp.ListToJson("items", list));
            Assert.Equal("\"a\":\"1\",\"b\":\"2\"", JsonHelp.toJson_douhaofenge(new List<string> { "a,1", "b,2" }));
            var inner = new List<c_object_Text> { new c_object_Text("x", "1") };
            // A c_object_Text built with a list and true becomes a nested object rather than a
            // string value; an empty list gives an empty string, not empty braces.
            var outer = new List<c_object_Text> { new c_object_Text("id", "7"), new c_object_Text("sub", inner, true) };
            Assert.Equal("{\"id\":\"7\",\"sub\":{\"x\":\"1\"}}", helpList.getJson_from_c_object_text(outer));
            Assert.Equal("", helpList.getJson_from_c_object_text(new List<c_object_Text>()));

            DataTable quoted = new DataTable();
            quoted.Columns.Add("note");
            quoted.Rows.Add("say \"hi\" \\ ok\n");
            Assert.Equal("[{\"note\":\"say \\\"hi\\\" \\\\ ok\\u000a\"}]", JsonHelp.DataTableToJson(quoted));
            Assert.Equal("{\"q\":[{\"note\":\"say \\\"hi\\\" \\\\ ok\\u000a\"}]}", JsonHelp.DataTableToJson("q", quoted));
            Assert.Equal("{\"note\":\"6\\\" \\\\\"}", helpList.getJson_from_c_object_text(new List<c_object_Text> { new c_object_Text("note", "6\" \\") }));
        }

        [Fact]
        public void JsonBackToTable()
        {
            DataTable dt = JsonHelp.JsonToDataTable(JsonHelp.DataTableToJson("goods", Table()));
            Assert.Equal("goods", dt.TableName);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("name", dt.Columns[1].ColumnName);
            Assert.Equal("ink", dt.Rows[1]["name"]);
            DataTable notes = Table();
            // The value mixes a colon, comma, quotes, backslash and newline; splitting on any of
            // them would add columns or cut the value, and the column count staying at 2 shows it
            // did not.
            notes.Rows[0]["name"] = "at 10:30, \"C:\\erp\"\n";
            dt = JsonHelp.JsonToDataTable(JsonHelp.DataTableToJson("t", notes));
            Assert.Equal(2, dt.Columns.Count);
            Assert.Equal("at 10:30, \"C:\\erp\"\n", dt.Rows[0]["name"]);
            Assert.Equal("ink", dt.Rows[1]["name"]);
        }

        [Fact]
        public void CsvWithTitleRow()
        {
            string path = Path.GetTempFileName();
            // The first line is a title that csv2Table skips because of its second argument, the
            // next holds the column names, one field is quoted around a comma, and the last row
            // ends in an empty field.
            File.WriteAllText(path, "report\nid,name,note\n1,pen,\"red, blue\"\n2,ink,\n");
            DataTable dt = ToTableTools.csv2Table(path, 1);
            // Opening with FileShare.None fails while csv2Table still holds the file open, so this
            // line checks that it was released.
            new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            File.Delete(path);
            Assert.Equal(new[] { "id", "name", "note" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName, dt.Columns[2].ColumnName });
            Assert.Equal(2, dt.Rows.Count);
            // The comma inside quotes does not split the field, but the quotes stay in the value;
            // the trailing empty field reads as an empty string.
            Assert.Equal("\"red, blue\"", dt.Rows[0]["note"]);
            Assert.Equal("", dt.Rows[1]["note"]);
        }

        [Fact]
        public void ValueTextLists()
        {
            List<c_value_Text> lst = helpList.get_List_cValueText(Table(), "id", "name");
            Assert.Equal("1,2", helpList.get_string_List_cValueText_Value(lst));
            Assert.Equal("pen,ink", helpList.get_string_List_cValueText_Text(lst));
            Assert.Equal("", helpList.get_string_List_cValueText_Value(new List<c_value_Text>()));
            // get_cValue and get_ctext join with the given separator, get_ctext defaulting to a
            // comma; empty lists give empty strings.
            Assert.Equal("1; 2", new c_value_Text().get_cValue(lst, "; "));
            Assert.Equal("pen,ink", new c_value_Text().get_ctext(lst));
            Assert.Equal("pen - ink", new c_value_Text().get_ctext(lst, " - "));
            Assert.Equal("", new c_value_Text().get_ctext(new List<c_value_Text>()));
            Assert.Equal("", new c_value_Text().get_cValue(new List<c_value_Text>(), "; "));
        }

        [Fact]
        public void ClassCodeRules()
        {
            // The expected grades match "222" meaning three two-character levels: "01" is grade 1
            // and "010203" grade 3; with "10,2,2", twelve characters cover the first two levels,
            // giving 2. getSubCode drops the last level, so "010203" gives "0102", and a top-level
            // or wrong-length code gives an empty string.
            Assert.Equal(1, helpClassCode.getClassCodeGrade("01", "222"));
            Assert.Equal(3, helpClassCode.getClassCodeGrade("010203", "222"));
            Assert.Equal(2, helpClassCode.getClassCodeGradeV2("010000000001", "10,2,2"));
            Assert.Equal("0102", helpClassCode.getSubCode("010203", "222"));
            Assert.Equal("", helpClassCode.getSubCode("01", "222"));
            Assert.Equal("", helpClassCode.getSubCode("012", "222"));
            // isRightCode accepts a length on a level boundary, such as 4, and refuses 3 and a
            // lone space.
            Assert.True(helpClassCode.isRightCode("0102", "222"));
            Assert.False(helpClassCode.isRightCode("012", "222"));
            Assert.False(helpClassCode.isRightCode(" ", "222"));
        }

        [Fact]
        public void DesRoundTrip()
        {
            string secret = DES.EncryptDES("密码;pwd");
            Assert.NotEqual("密码;pwd", secret);
            Assert.Equal("密码;pwd", DES.DecryptDES(secret));
            // With an explicit key the round trip works, but decrypting that text with the default
            // key gives something else; text that is not Base64 comes back unchanged instead of
            // throwing.
            Assert.Equal("abc", DES.DecryptDES(DES.EncryptDES("abc", "KEY12345"), "KEY12345"));
            Assert.NotEqual("abc", DES.DecryptDES(DES.EncryptDES("abc", "KEY12345")));
            Assert.Equal("not base64!", DES.DecryptDES("not base64!"));
        }

        [Fact]
        public void ConversionsWithBadValues()
        {
            // toInt ignores thousands separators and gives 0 for text that is no number; toDecimal
            // gives 0 for null, toBoolen is true only for "True" and "1" among these inputs, and
            // BoolenToInt writes "1" or "0".
            Assert.Equal(1234, sString.toInt("1,234"));
            Assert.Equal(0, sString.toInt("x"));
            Assert.Equal(12.5m, sString.toDecimal((object)"12.5"));
            Assert.Equal(0m, sString.toDecimal(null));
            Assert.True(sString.toBoolen("True"));
            Assert.True(sString.toBoolen("1"));
            Assert.False(sString.toBoolen("0"));
            Assert.False(sString.toBoolen("yes"));
            Assert.Equal("1", sString.BoolenToInt(true));
            Assert.Equal("0", sString.BoolenToInt(false));
            Assert.Equal(new DateTime(2024, 3, 5), sString.toDateV2("2024-03-05"));
            // toDateV2 throws on bad text, unlike the typeTool helpers below, which fall back to a
            // fixed early date, an empty string or zero.
            Assert.Throws<FormatException>(() => sString.toDateV2("no date"));
            // toString removes single quotes rather than escaping them and maps null to an empty
            // string.
            Assert.Equal("Os", sString.toString("O's"));
            Assert.Equal("", sString.toString(null));
            Assert.Equal(new DateTime(1900, 1, 1), typeTool.toDateTimeOr19000101("bad"));
            Assert.Equal("", typeTool.toDateTimeStrOrblank("bad"));
            Assert.Equal(0.0, typeTool.toDoubleOrZero("bad"));
            Assert.Equal(1000.5m, typeTool.toDemcailOrZero("1,000.5"));
        }
    }
}
