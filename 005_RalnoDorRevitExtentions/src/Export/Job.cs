/*
 * Models one priced job as a list of resources and derives its price, a per-type price split,
 * labour norm totals and a quantity in the job's unit from raw geometry. Every price is Price *
 * Norm * amount summed over resources, so the same resource list drives the report's job row and
 * its column split.
 */
using System;
using System.Collections.Generic;

namespace RalnoDor.Revit.Extentions.Export
{
    public class Job
    {
        public string Code;
        public string Unit;
        public string Name;


        public List<Resource> Resources;
        public Job()
        {
            // 7 is only an initial capacity; the list grows past it.
            Resources = new List<Resource>(7);
        }

        /// <summary>
        /// Sums Norm * amount over resources of type HUMAN only; prices play no part.
        /// </summary>
        public double GetHours(double amount)
        {
            double price = 0;
            foreach (Resource r in Resources)
            {
                if (r.Type == Resource.HUMAN)
                {
                    price += r.Norm * amount;
                }

            }
            return price;
        }
        /// <summary>
        /// Matches resources by exact Type, so a value other than the three constants finds only
        /// resources with that same type, and none at all gives 0.
        /// </summary>
        public double GetResourcePrice(double amount, int resource)
        {
            double price = 0;
            foreach (Resource r in Resources)
            {
                if (r.Type == resource)
                {
                    price += r.Price * r.Norm * amount;
                }
            }
            return price;
        }
        public double GetPrice(double amount)
        {
            double price = 0;
            foreach (Resource r in Resources)
            {

                price += r.Price * r.Norm * amount;
            }
            return price;
        }

        /// <summary>
        /// Picks the argument that matches Unit by exact, case-sensitive string comparison and
        /// divides by 10 or 100 for the multiplied units. For example, Unit "10 m2" with area 35
        /// gives 3.5. An unmatched Unit returns 0, and a null Unit throws.
        /// </summary>
        public double GetAmount(double volume, double area, double length, double weight, double count)
        {

            double amount = 0;
            if (Unit.Equals("m3"))
            {
                amount = volume;
            }
            if (Unit.Equals("10 m3"))
            {
                amount = volume / 10;
            }
            if (Unit.Equals("100 m3"))
            {
                amount = volume / 100;
            }
            if (Unit.Equals("m2"))
            {
                amount = area;
            }
            if (Unit.Equals("10 m2"))
            {
                amount = area / 10;
            }
            if (Unit.Equals("100 m2"))
            {
                amount = area / 100;
            }
            if (Unit.Equals("m"))
            {
                amount = length;
            }
            if (Unit.Equals("10 m"))
            {
                amount = length / 10;
            }
            if (Unit.Equals("100 m"))
            {
                amount = length / 100;
            }
            if (Unit.Equals("vnt."))
            {
                amount = count;
            }
            if (Unit.Equals("10 vnt."))
            {
                amount = count / 10;
            }
            if (Unit.Equals("100 vnt."))
            {
                amount = count / 100;
            }
            if (Unit.Equals("t"))
            {
                amount = weight;
            }
            return amount;
        }
    }
}
