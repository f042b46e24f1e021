/*
 * Plain holder pairing a branch's numeric Id with its Name.
 */
using AttendProLite;

namespace AttendProLite.Models
{
    class Branch
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
