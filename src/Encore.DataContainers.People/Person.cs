/*
 * A person, known by an integer Id.
 */
namespace Encore.DataContainers.People
{
    public class Person
    {
        public int Id { get; set; }
    }
}
