/*
 * Builds a local cost estimate as an HTML page in the temp folder and passes its path to a link
 * launcher. Each report line is looked up by Keynote in the job dictionary and priced through the
 * Job methods. It is written as a job row followed by one row per resource, while four locals
 * accumulate the total, labour, materials and machinery sums. A fixed sequence of surcharge rows
 * then applies percentages to those sums and folds each batch back into them before the next
 * subtotal, so the order of the blocks decides every later figure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace RalnoDor.Revit.Extentions.Export
{
    public class HTMLReport
    {

        /// <summary>
        /// Every Keynote in reportLines must be a key of jobDic, because the dictionary indexer
        /// throws KeyNotFoundException otherwise. With an empty list the page still has the header
        /// row and every surcharge and total row, all showing 0.
        /// </summary>
        public static void MakeHtmlReport(Dictionary<string, Job> jobDic, List<ReportLine> reportLines, string cadObject)
        {
            string p = Path.GetTempPath();


            // A GUID file name gives each run its own file, so a report that is still open is not
            // overwritten.
            string fn = Path.Combine(p, Guid.NewGuid().ToString() + ".html");
            // The StreamWriter(string) constructor writes UTF-8 without a byte order mark, which
            // matches the charset declared in the meta tag below, so the Lithuanian letters
            // display as written.
            StreamWriter fs = new StreamWriter(fn);


            HtmlTextWriter tw = new HtmlTextWriter(fs);

            // Begin and end tags nest as a stack: head closes at the first RenderEndTag, and body
            // and html are closed by the two calls after the table is rendered.
            tw.RenderBeginTag(HtmlTextWriterTag.Html);
            tw.RenderBeginTag(HtmlTextWriterTag.Head);

            tw.Write("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            tw.RenderEndTag();

            // The style resource is written verbatim between head and body; the class attributes
            // set below only take effect through styles it contains.
            tw.Write(Properties.Resources.tableStyle);
            tw.RenderBeginTag(HtmlTextWriterTag.Body);
            // The outer table has three single-cell rows: the title, the object heading, and a
            // cell that holds the data table.
            HtmlTable maintable = new HtmlTable();
            maintable.Attributes["class"] = "top";

            HtmlTableRow tr = new HtmlTableRow();
            tr.Align = "center";

            // Passing "th" makes the cell render as a header cell instead of td.
            HtmlTableCell td = new HtmlTableCell("th");

            td.InnerHtml = "Lokalinė sąmata";
            tr.Cells.Add(td);
            maintable.Rows.Add(tr);



            tr = new HtmlTableRow();
            td = new HtmlTableCell();

            td.InnerHtml = $"<div>Objektas:{cadObject}</div><div>Lokalinė sąmata</div>";

            tr.Cells.Add(td);
            maintable.Rows.Add(tr);


            HtmlTable myTable = new HtmlTable();
            myTable.Attributes["class"] = "datatable";
            tr = new HtmlTableRow();
            td = new HtmlTableCell();

            // Nesting myTable before it has any rows works because nothing is written until
            // maintable.RenderControl at the end, so all rows added later are rendered with it.
            td.Controls.Add(myTable);
            tr.Cells.Add(td);
            maintable.Rows.Add(tr);



            // The header row defines eleven columns; every later row must fill eleven, counting
            // the spanned Nr cell, or the columns shift.
            tr = new HtmlTableRow();

            //Nr.
            td = new HtmlTableCell("th");
            // InnerText is HTML-encoded when rendered, whereas InnerHtml is written as markup.
            td.InnerText = "Nr";
            tr.Cells.Add(td);

            //Pavadinimas
            td = new HtmlTableCell("th");
            td.InnerText = "Pavadinimas";
            tr.Cells.Add(td);

            //Kodas
            td = new HtmlTableCell("th");
            td.InnerText = "Kodas";
            tr.Cells.Add(td);

            //Matas
            td = new HtmlTableCell("th");
            td.InnerText = "Matas";
            tr.Cells.Add(td);

            //Norma
            td = new HtmlTableCell("th");
            td.InnerText = "Norma";
            tr.Cells.Add(td);

            //Kaina
            td = new HtmlTableCell("th");
            td.InnerText = "Kaina";
            tr.Cells.Add(td);

            //Kiekis
            td = new HtmlTableCell("th");
            td.InnerText = "Kiekis";
            tr.Cells.Add(td);

            //Suma
            td = new HtmlTableCell("th");
            td.InnerText = "Suma";
            tr.Cells.Add(td);

            //Darbas
            td = new HtmlTableCell("th");
            td.InnerText = "Darbas";
            tr.Cells.Add(td);

            //Medz
            td = new HtmlTableCell("th");
            td.InnerText = "Medž";
            tr.Cells.Add(td);

            //Mech
            td = new HtmlTableCell("th");
            td.InnerText = "Mech";
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            // Line number shown in the Nr column; it advances once per report line, not once per
            // resource row.
            int cnt = 1;


            // Running sums of unrounded values, updated per report line and later by each
            // surcharge block; totalPriceX only holds the surcharge value of the current row.
            double totalPrice = 0;
            double totalHuman = 0;
            double totalMaterials = 0;
            double totalMechanisms = 0;
            double totalPriceX;

            // Report lines are written in list order; each adds one job row, its resource rows,
            // and its unrounded costs to the four sums.
            foreach (ReportLine rl in reportLines)
            {

                double amount = rl.Amount;
                // The same job may serve several report lines; each line is priced with its own
                // amount.
                Job j = jobDic[rl.Keynote];


                // GetPrice sums Price * Norm * amount over all resources. For example, one
                // resource with Norm 2 and Price 5 at amount 3 gives 30. Resources whose Type
                // matches none of the three constants count here but in no split column, so the
                // Suma total can exceed the sum of Darbas, Medž and Mech.
                double price = j.GetPrice(amount);
                totalPrice += price;

                double humanPrice = j.GetResourcePrice(amount, Resource.HUMAN);
                totalHuman += humanPrice;

                double materialPrice = j.GetResourcePrice(amount, Resource.MATERIALS);
                totalMaterials += materialPrice;

                double mechanismPrice = j.GetResourcePrice(amount, Resource.MACHINERY);
                // GetResourcePrice keeps only resources of the given type, so these three add up
                // to price minus the cost of resources of any other type.
                totalMechanisms += mechanismPrice;


                tr = new HtmlTableRow();
                tr.Align = "left";
                tr.Attributes["class"] = ("grouptitle");

                td = new HtmlTableCell();
                // A non-empty mark goes on a second line in the same cell, under the number.
                td.InnerHtml = $"{cnt}";
                if (!string.IsNullOrEmpty(rl.Mark))
                {
                    td.InnerHtml += $"<br/>{rl.Mark}";
                }
                // The Nr cell spans the job row and all its resource rows. For example, three
                // resources give a span of 4, which is why the resource rows below add only ten
                // cells.
                td.RowSpan = j.Resources.Count + 1;
                tr.Cells.Add(td);

                //Pavadinimas
                td = new HtmlTableCell();
                td.InnerText = $"{j.Name}";
                tr.Cells.Add(td);

                //Kodas
                td = new HtmlTableCell();
                td.InnerText = $"{j.Code}";
                tr.Cells.Add(td);

                //Matas
                td = new HtmlTableCell();
                td.InnerText = j.Unit;
                tr.Cells.Add(td);

                //Norma
                td = new HtmlTableCell();
                td.Align = "right";
                // Norms belong to resources, so the job row leaves this column blank.
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);

                //Kaina
                td = new HtmlTableCell();
                td.Align = "right";
                // The unit price is the job price for an amount of 1.
                td.InnerText = "" + Math.Round(j.GetPrice(1), 2);
                tr.Cells.Add(td);

                //Kiekis
                td = new HtmlTableCell();
                td.Align = "right";
                // The amount is the report line's quantity in the job's unit; it is rounded here
                // only for display.
                td.InnerText = "" + Math.Round(amount, 2);
                tr.Cells.Add(td);

                //Suma
                td = new HtmlTableCell();
                td.Align = "right";
                // Values are rounded only for display, with Math.Round's default midpoint-to-even
                // rule. The totals keep the unrounded sums, so a shown total can differ from
                // adding up the shown rows.
                td.InnerText = "" + Math.Round(price, 2);
                tr.Cells.Add(td);

                //Darbas
                td = new HtmlTableCell();
                td.Align = "right";
                td.InnerText = "" + Math.Round(humanPrice, 2);
                tr.Cells.Add(td);

                //Medz
                td = new HtmlTableCell();
                td.Align = "right";
                td.InnerText = "" + Math.Round(materialPrice, 2);
                tr.Cells.Add(td);

                //Mech
                td = new HtmlTableCell();
                td.Align = "right";
                td.InnerText = "" + Math.Round(mechanismPrice, 2);
                tr.Cells.Add(td);

                myTable.Rows.Add(tr);


                // One row per resource, in list order as read from the job file.
                foreach (Resource r in j.Resources)
                {
                    tr = new HtmlTableRow();
                    td = new HtmlTableCell();
                    td.InnerText = "" + r.Name;
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    td.InnerText = r.Code;
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    td.InnerText = $"{r.Unit}";
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    td.Align = "right";

                    // Norm and Price are printed unrounded with default double formatting, unlike
                    // the computed columns.
                    td.InnerText = $"{r.Norm}";
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    td.Align = "right";

                    td.InnerText = $"{r.Price}";
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    td.Align = "right";

                    // Resource quantity for this line; for example, Norm 0.5 at amount 12 gives 6.
                    td.InnerText = $"{Math.Round(r.Norm * amount, 2)}";
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    td.Align = "right";
                    // This is the same product the job's GetPrice adds up for this resource, so
                    // the unrounded resource costs sum to the job's Suma.
                    td.InnerText = $"{Math.Round(r.Norm * amount * r.Price, 2)}";
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    //Darbas
                    td.Align = "right";
                    // Each resource cost lands in at most one of the three columns.
                    if (r.Type == Resource.HUMAN)
                    {
                        td.InnerText = $"{Math.Round(r.Norm * amount * r.Price, 2)}";
                    }
                    else
                    {
                        td.InnerText = "0";
                    }
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    //medžiagos
                    td.Align = "right";
                    if (r.Type == Resource.MATERIALS)
                    {
                        td.InnerText = $"{Math.Round(r.Norm * amount * r.Price, 2)}";
                    }
                    else
                    {
                        td.InnerText = "0";
                    }
                    tr.Cells.Add(td);

                    td = new HtmlTableCell();
                    //mechanizmai
                    td.Align = "right";
                    if (r.Type == Resource.MACHINERY)
                    {
                        td.InnerText = $"{Math.Round(r.Norm * amount * r.Price, 2)}";
                    }
                    else
                    {
                        td.InnerText = "0";
                    }
                    tr.Cells.Add(td);

                    myTable.Rows.Add(tr);

                }

                cnt++;
            }


            // First subtotal: a blank Nr cell, the label, five spacers and the four sums fill the
            // eleven columns.
            tr = new HtmlTableRow();
            tr.Align = "right";
            tr.Attributes["class"] = ("total");

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Iš viso";
            tr.Cells.Add(td);

            // The five spacer cells cover Kodas, Matas, Norma, Kaina and Kiekis, so the figures
            // land under Suma, Darbas, Medž and Mech.
            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalPrice, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalHuman, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMaterials, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMechanisms, 2);
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);

            //Kiti darbo užmokesčio priskaitymai
            tr = new HtmlTableRow();
            // Each surcharge row puts its amount under Suma and its percentage label under the
            // column of the sum it is taken from, here Darbas.
            tr.Align = "right";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Kiti darbo užmokesčio priskaitymai";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            // 8% of labour; for example, totalHuman 100 gives 8.
            totalPriceX = totalHuman * 0.08;
            td.InnerText = "" + Math.Round(totalPriceX, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"8.00%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            //Papildomu medz verte
            tr = new HtmlTableRow();
            tr.Align = "right";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Papildomų medžiagų vertė";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            // 3% of materials; the label sits under Medž.
            totalPriceX = totalMaterials * 0.03;
            td.InnerText = "" + Math.Round(totalPriceX, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"3.00%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);

            //Papildomu mech verte
            tr = new HtmlTableRow();
            tr.Align = "right";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = $"Papildomų mechanizmų vertė";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            // 3% of machinery; the label sits under Mech.
            totalPriceX = totalMechanisms * 0.03;
            td.InnerText = "" + Math.Round(totalPriceX, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"3.00%";
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            //Darbo užmokesčio socialinio draudimo
            tr = new HtmlTableRow();
            tr.Align = "right";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = $"Soc. Draudimas";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            // All four surcharges above use the sums as they stood at the first subtotal, because
            // nothing is folded in until the block below.
            totalPriceX = totalHuman * 0.3098;
            td.InnerText = "" + Math.Round(totalPriceX, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"30.98%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);


            myTable.Rows.Add(tr);



            // totalPrice must be updated first, since it reads totalHuman, totalMaterials and
            // totalMechanisms before they grow. For example, labour 100, materials 200, machinery
            // 50 and price 350 become price 396.48, labour 138.98 (100 + 8 + 30.98), materials 206
            // and machinery 51.5.
            totalPrice += totalHuman * 0.08 + totalMaterials * 0.03 + totalMechanisms * 0.03 + totalHuman * 0.3098;
            totalHuman += totalHuman * 0.08 + totalHuman * 0.3098;
            totalMaterials += totalMaterials * 0.03;
            totalMechanisms += totalMechanisms * 0.03;

           


            // Subtotal after the labour, materials and machinery surcharges.
            tr = new HtmlTableRow();
            tr.Align = "right";
            tr.Attributes["class"] = ("total");
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Iš viso";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalPrice, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalHuman, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMaterials, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMechanisms, 2);
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            //Statybvietes. kaina
            tr = new HtmlTableRow();
            tr.Align = "right";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Statybvietės išlaidos";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            // 10% of each of the three sums; for example, 138.98 + 206 + 51.5 = 396.48 gives
            // 39.648, shown as 39.65. Any part of totalPrice outside the three columns gets no
            // site cost.
            totalPriceX = totalHuman * 0.10 + totalMaterials * 0.10 + totalMechanisms * 0.10;
            td.InnerText = "" + Math.Round(totalPriceX, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            // The 10% label is repeated under each of the three columns it applies to.
            td.InnerText = $"10%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"10%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"10%";
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            // Folded in with totalPrice first again; the example above reaches price 436.128,
            // labour 152.878, materials 226.6 and machinery 56.65.
            totalPrice += totalHuman * 0.10 + totalMaterials * 0.10 + totalMechanisms * 0.10;
            totalHuman += totalHuman * 0.10;
            totalMaterials += totalMaterials * 0.10;
            totalMechanisms += totalMechanisms * 0.10;


            // Subtotal of direct costs: the first subtotal plus its surcharges plus site costs.
            tr = new HtmlTableRow();
            tr.Align = "right";
            tr.Attributes["class"] = "total";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Iš viso (tiesioginės išlaidos)";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalPrice, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalHuman, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMaterials, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMechanisms, 2);
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            //Pridėtinės išlaidos
            tr = new HtmlTableRow();
            tr.Align = "right";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Pridėtinės išlaidos";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            // 45% of labour as it stands after site costs; for example, 152.878 gives 68.7951.
            totalPriceX = totalHuman * 0.45;
            td.InnerText = "" + Math.Round(totalPriceX, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"45%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            tr = new HtmlTableRow();
            tr.Align = "right";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = $"Pelnas";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }


            td = new HtmlTableCell();
            // 6% of each sum, taken from the same totals as the 45% row because neither is folded
            // in yet, so profit does not include overhead. The example gives 0.06 * 436.128 =
            // 26.16768.
            totalPriceX = totalHuman * 0.06 + totalMaterials * 0.06 + totalMechanisms * 0.06;
            td.InnerText = "" + Math.Round(totalPriceX, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"6%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"6%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"6%";
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            // Overhead and profit are folded in together, so labour grows by 51% in all and
            // materials and machinery by 6%. The example reaches price 531.09078, labour
            // 230.84578, materials 240.196 and machinery 60.049.
            totalPrice += totalHuman * 0.06 + totalHuman * 0.45 + totalMaterials * 0.06 + totalMechanisms * 0.06;
            totalHuman += totalHuman * 0.06 + totalHuman * 0.45;
            totalMaterials += totalMaterials * 0.06;
            totalMechanisms += totalMechanisms * 0.06;



            // Subtotal with indirect costs, that is, with overhead and profit included.
            tr = new HtmlTableRow();
            tr.Align = "right";
            tr.Attributes["class"] = ("total");
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Iš viso (su netiesioginėmis išlaidomis)";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalPrice, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalHuman, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMaterials, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMechanisms, 2);
            tr.Cells.Add(td);


            myTable.Rows.Add(tr);


            tr = new HtmlTableRow();
            tr.Align = "right";
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "PVM";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }


            td = new HtmlTableCell();
            // 21% of each sum, added on the three columns rather than on totalPrice, so any part
            // of totalPrice outside them gets no PVM.
            totalPriceX = totalHuman * 0.21 + totalMaterials * 0.21 + totalMechanisms * 0.21;
            td.InnerText = "" + Math.Round(totalPriceX, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"21%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"21%";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = $"21%";
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);


            // Each sum grows by 21%; in the example the final price is 531.09078 * 1.21, shown as
            // 642.62.
            totalPrice += totalHuman * 0.21 + totalMaterials * 0.21 + totalMechanisms * 0.21;
            totalHuman += totalHuman * 0.21;
            totalMaterials += totalMaterials * 0.21;
            totalMechanisms += totalMechanisms * 0.21;


            // Final total, including PVM.
            tr = new HtmlTableRow();
            tr.Align = "right";
            tr.Attributes["class"] = ("total");
            td = new HtmlTableCell();
            td.InnerHtml = "&nbsp;";
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.Align = "right";
            td.InnerText = "Iš viso";
            tr.Cells.Add(td);

            for (int i = 0; i < 5; i++)
            {
                td = new HtmlTableCell();
                td.InnerHtml = "&nbsp;";
                tr.Cells.Add(td);
            }

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalPrice, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalHuman, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMaterials, 2);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            td.InnerText = "" + Math.Round(totalMechanisms, 2);
            tr.Cells.Add(td);

            myTable.Rows.Add(tr);




            // Renders the whole table tree, including the nested data table, in one pass now that
            // every row has been added.
            maintable.RenderControl(tw);

            // These close body and then html, matching the order the tags were opened.
            tw.RenderEndTag();
            tw.RenderEndTag();
            // Closing flushes the writer, so the file is complete before its path is handed on.
            fs.Close();
            // The report file stays in the temp folder after this call.
            Ac.Gui.Controls.HttpLinkLauncher.OpenLink(fn);

        }
    }
}
