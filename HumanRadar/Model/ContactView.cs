/*
 * Carries a contact's name, date and distance as plain strings.
 */
using System;

namespace HumanRadar.Model
{
    public class ContactView
    {
        public String Name { get; set; }
        public String Date { get; set; }
        public String Meter { get; set; }
    }
}
