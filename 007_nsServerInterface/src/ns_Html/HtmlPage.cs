/*
 * Gives an empty UTF-8 HTML page; subclasses override html() for content.
 */
namespace ns_Html
{
    public class    _HtmlPage
    {
        public virtual string   html()
        {
            return "<!DOCTYPE html>\r\n<html>\r\n<head><meta charset=\"utf-8\"></head>\r\n<body>\r\n</body>\r\n</html>\r\n";
        }
    }
}
