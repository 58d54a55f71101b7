/*
 * Carries a version number, a rate, a service charge and bank names.
 */
using System.Collections.Generic;

namespace BelveVel.Models
{
    public class Info
    {
        public long version { get; set; }
        public double Rate { get; set; }
        public int ServiceCharge { get; set; }
        public List<string> Banks { get; set; }
    }
}
