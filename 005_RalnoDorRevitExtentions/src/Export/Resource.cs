/*
 * One priced input of a job; Type is compared with the three constants to split costs into labour,
 * materials and machinery.
 */
using System;

namespace RalnoDor.Revit.Extentions.Export
{
    public class Resource
    {
        public const int HUMAN = 1;
        public const int MATERIALS = 20;
        public const int MACHINERY = 70;

        public int Type;
        public double Norm;
        public double Price;
        public string Name;
        public string Code;
        public string Unit;

    }
}
