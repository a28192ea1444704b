/*
 * Declares a public class that currently holds no members or behaviour.
 */
namespace VelleVan
{
    public class AboutPageModel
    {
    }
}
