/*
 * Writes a list of single-language news items to an .xlsx workbook on disk through NPOI and
 * returns the file's name. Each Export call builds fresh state: an ExcelComponents holder that
 * owns the workbook and the current sheet, two cell styles, and one "News" sheet. It then writes a
 * bold header row of translated column names, followed by one row per item. The WorkBook and
 * CurrentWorkSheet properties only forward to that holder, so setting them before Export has
 * created it fails.
 */
using DatabrowserAPI.Export.Interfaces;
using Microsoft.Extensions.Logging;
using News.API.Dto;
using News.API.Translations;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Collections.Generic;
using System.IO;

namespace News.API.Export
{
    public class ExcelExporter : IExporter
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Replaced at the start of each Export. One instance must therefore not run two exports at
        /// once.
        /// </summary>
        private ExcelComponents _excelComponents;

        private XSSFWorkbook WorkBook
        {
            get
            {
                return _excelComponents?._workbook;
            }
            set
            {
                _excelComponents._workbook = value;
            }
        }

        private ISheet CurrentWorkSheet
        {
            get
            {
                return _excelComponents._currentWorkSheet;
            }
            set
            {
                _excelComponents._currentWorkSheet = value;
            }
        }

        private ICellStyle _titleCellStyle;
        private ICellStyle _dataCellStyle;
        /// <summary>
        /// Translation keys for the header row, in column order. The per-item writes in Export
        /// follow the same order, so adding or moving a column means changing both places.
        /// </summary>
        private readonly string[] _columns = { "newsDate", "title", "subTitle", "newsType", "body" };


        public ExcelExporter(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<ExcelExporter>();
        }

        public string Export(List<NewsDtoLang> latestNews, Dictionary<string,string> translations, string lang)
        {
            string nameFile = ExporterBase.GetExportFileName(ExporterType.Excel);
            // The holder must exist before the WorkBook setter runs, because the setter writes
            // through it. The workbook must in turn exist before CreateStyles and CreateWorkSheet,
            // which ask it for styles, fonts and the sheet.
            _excelComponents = new ExcelComponents("");
            WorkBook = new XSSFWorkbook();
            CreateStyles();
            CurrentWorkSheet = CreateWorkSheet("News");
            List<string> columnsTitle = new List<string>();
            foreach (string column in _columns)
            {
                // Every key in _columns must be present in translations, otherwise the indexer
                // throws before any file is opened.
                columnsTitle.Add(translations[column]);
            }
            // FileMode.Create overwrites any existing file of the same name. The stream is closed
            // once the workbook has been written into it.
            using (FileStream FS = new FileStream(nameFile, FileMode.Create, FileAccess.Write))
            {

                int rowIndex = 0;
                int colIndex = 0;
                foreach(string column in columnsTitle)
                {
                    // Row 0 holds the headers in bold, with colIndex running from 0 to 4.
                    _excelComponents.WriteCellValue(rowIndex, colIndex++, column, _titleCellStyle);
                }
                rowIndex++;
                foreach (NewsDtoLang news in latestNews)
                {
                    colIndex = 0;
                    
                    // dd pads the day to two digits but M leaves the month unpadded. For example,
                    // day 5 of month 3 prints as 05/3 followed by the four-digit year.
                    _excelComponents.WriteCellValue(rowIndex, colIndex++, news.NewsDate.ToString("dd/M/yyyy"), _dataCellStyle);
                    _excelComponents.WriteCellValue(rowIndex, colIndex++, news.Title, _dataCellStyle);
                    _excelComponents.WriteCellValue(rowIndex, colIndex++, news.SubTitle, _dataCellStyle);
                    // The news type code is replaced by its text in the requested language. The
                    // other text cells already hold language-specific text from NewsDtoLang.
                    _excelComponents.WriteCellValue(rowIndex, colIndex++, Translations.Translations.GetTranslatedNewsType(news.NewsType, lang), _dataCellStyle);
                    _excelComponents.WriteCellValue(rowIndex, colIndex++, news.Body, _dataCellStyle);
                    rowIndex++;
                }
                // The whole workbook is built in memory and written to the stream in this single
                // call.
                WorkBook.Write(FS);
            }
            return nameFile;
        }

        private void CreateStyles()
        {
            _titleCellStyle = CreateTitleStyle();
            _dataCellStyle = CreateDataStyle();
        }
        private ICellStyle CreateTitleStyle()
        {
            ICellStyle cellStyle = WorkBook.CreateCellStyle();
            cellStyle.Alignment = HorizontalAlignment.Left;
            cellStyle.VerticalAlignment = VerticalAlignment.Top;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.BorderBottom = BorderStyle.Thin;
            IFont cellFont = WorkBook.CreateFont();
            cellFont.IsBold = true;
            cellStyle.SetFont(cellFont);
            return cellStyle;
            
        }
        /// <summary>
        /// Uses the same borders and alignment as the title style, but without the bold font.
        /// </summary>
        private ICellStyle CreateDataStyle()
        {
            ICellStyle cellStyle = WorkBook.CreateCellStyle();
            cellStyle.Alignment = HorizontalAlignment.Left;
            cellStyle.VerticalAlignment = VerticalAlignment.Top;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.BorderBottom = BorderStyle.Thin;
            return cellStyle;

        }

        private ISheet CreateWorkSheet(string nameWorksheet)
        {
            ISheet sheet = WorkBook.CreateSheet(nameWorksheet);
            // NPOI counts this in character widths, so every column of the sheet starts 25
            // characters wide.
            sheet.DefaultColumnWidth = 25;
            return sheet;
        }
    }
}
