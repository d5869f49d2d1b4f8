/*
 * Plain JSON data holder for a crate's contents list and its nested spine lists.
 */
using System.Collections.Generic;

namespace com.syvefen.fra.config
{
    public class CrateContains
    {
        public List<int> contents;
        public List<List<int>> spine;
    }
}
