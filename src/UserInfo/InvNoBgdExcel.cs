/*
 * Writes and reads a minimal .xlsx by hand with ZipArchive and LINQ to XML, without an Excel
 * library. Write produces the five package parts a workbook needs, with every cell stored as an
 * inline string. Read takes shared strings if present, picks the first worksheet part, and maps
 * cells to the five fields by their column letter.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using IXTATIX.Client.Common;

namespace IXTATIX.Client.UserInfo
{
    /// <summary>
    /// 不规范单据（待补录发票号的报关单）与 Excel 文件（.xlsx，第一张工作表）之间的导出、导入。
    /// 第一行为表头，其后每行一张报关单：报关单号、来款日期、合同号、发票号、特殊标识。
    /// </summary>
    public static class InvNoBgdExcel
    {
        private static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        /// <summary>
        /// Array order fixes the column order A–E in Write; Read also sizes its row buffer from
        /// this length.
        /// </summary>
        private static readonly string[] Header = { "报关单号", "来款日期", "合同号", "发票号", "特殊标识" };

        /// <summary>
        /// 把单据列表写为 .xlsx 文件（已有文件被覆盖）
        /// </summary>
        public static void Write(string path, List<InvNoBgd> list)
        {
            // The header goes first as row 1; null field values are written as empty strings
            // further down.
            var rows = new[] { Header }.Concat(list.Select(x => new[] { x.bgdNo, x.ljDate, x.htNo, x.invNo, x.tsFlag })).ToList();
            // Cell references use 'A' + j, which is valid only up to column Z; five columns give
            // A1…E1. Rows are numbered from 1. Inline strings mean no sharedStrings part is
            // needed.
            XElement sheetData = new XElement(Main + "sheetData", rows.Select((row, i) =>
                new XElement(Main + "row", new XAttribute("r", i + 1), row.Select((value, j) =>
                    new XElement(Main + "c", new XAttribute("r", (char)('A' + j) + (i + 1).ToString()), new XAttribute("t", "inlineStr"),
                        new XElement(Main + "is", new XElement(Main + "t", value ?? string.Empty)))))));
            using (FileStream file = File.Create(path))
            using (ZipArchive zip = new ZipArchive(file, ZipArchiveMode.Create))
            {
                // Content types, package relationships, workbook, workbook relationships and the
                // sheet are the minimum set of parts for Excel to open the file. The rId1 in
                // workbook.xml must match the relationship Id in workbook.xml.rels.
                Put(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                    + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                Put(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Put(zip, "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                    + "<sheets><sheet name=\"报关单\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Put(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                // DisableFormatting keeps indentation whitespace out of the sheet XML.
                Put(zip, "xl/worksheets/sheet1.xml", new XElement(Main + "worksheet", sheetData).ToString(SaveOptions.DisableFormatting));
            }
        }

        /// <summary>
        /// 读出 .xlsx 文件第一张工作表中报关单号不为空的各行（表头行除外）
        /// </summary>
        public static List<InvNoBgd> Read(string path)
        {
            using (FileStream file = File.OpenRead(path))
            using (ZipArchive zip = new ZipArchive(file, ZipArchiveMode.Read))
            {
                // Excel 另存时文字放在共享字符串表中，单元格只存其序号
                ZipArchiveEntry sharedEntry = zip.GetEntry("xl/sharedStrings.xml");
                List<string> shared = sharedEntry == null ? new List<string>()
                    : Load(sharedEntry).Descendants(Main + "si").Select(si => string.Concat(si.Descendants(Main + "t").Select(t => t.Value))).ToList();
                // Sorting by length and then by name puts sheet1.xml before sheet10.xml. The .xml
                // suffix excludes the worksheets/_rels files. First throws if the package has no
                // worksheet.
                ZipArchiveEntry sheet = zip.Entries.Where(e => e.FullName.StartsWith("xl/worksheets/") && e.FullName.EndsWith(".xml"))
                    .OrderBy(e => e.FullName.Length).ThenBy(e => e.FullName).First();
                List<InvNoBgd> list = new List<InvNoBgd>();
                // The first row element is assumed to be the header and is skipped, whatever its
                // content.
                foreach (XElement row in Load(sheet).Descendants(Main + "row").Skip(1))
                {
                    string[] values = new string[Header.Length];
                    foreach (XElement cell in row.Elements(Main + "c"))
                    {
                        // Columns come from each cell's reference rather than its position,
                        // because Excel omits empty cells; a row holding only A and D still fills
                        // values[3].
                        int column = Column((string)cell.Attribute("r"));
                        // Cells beyond column E are ignored.
                        if (column < values.Length)
                        {
                            values[column] = CellText(cell, shared);
                        }
                    }
                    // Rows without a customs declaration number are dropped.
                    if (!string.IsNullOrEmpty(values[0]))
                    {
                        // Missing cells in a kept row become empty strings, never null.
                        list.Add(new InvNoBgd { bgdNo = values[0], ljDate = values[1] ?? "", htNo = values[2] ?? "", invNo = values[3] ?? "", tsFlag = values[4] ?? "" });
                    }
                }
                return list;
            }
        }

        private static void Put(ZipArchive zip, string name, string xml)
        {
            // UTF-8 without a BOM. Disposing the writer also closes the entry stream, which the
            // next CreateEntry requires.
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
            {
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
            }
        }

        private static XDocument Load(ZipArchiveEntry entry)
        {
            using (Stream stream = entry.Open())
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// 单元格引用（如 "C12"）的列序号，A 为 0
        /// </summary>
        private static int Column(string reference)
        {
            int column = 0;
            // Only the leading letters count, in base 26 with A=1. For "C12", C gives 3 and the
            // result is 2; for "AA3", 1×26+1=27 gives 26. A missing reference is treated as column
            // A.
            foreach (char c in (reference ?? "A").TakeWhile(char.IsLetter))
            {
                column = column * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
            }
            return column - 1;
        }

        private static string CellText(XElement cell, List<string> shared)
        {
            string type = (string)cell.Attribute("t");
            if (type == "inlineStr")
            {
                return string.Concat(cell.Descendants(Main + "t").Select(t => t.Value)).Trim();
            }
            string value = (string)cell.Element(Main + "v") ?? string.Empty;
            // Type "s" is an index into the shared string table. Any other cell returns the raw v
            // text, so a date stored as a number comes back as that number's text.
            return (type == "s" ? shared[int.Parse(value)] : value).Trim();
        }
    }
}
