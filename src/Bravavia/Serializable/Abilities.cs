/*
 * Data holder that groups Ability lists into five categories; each list is null until it is
 * assigned.
 */
using System;
using System.Collections.Generic;
using Bravavia.Serializable;

namespace Bravavia.Serializable
{
    public class Abilities
    {
        public List<Ability> striker;
        public List<Ability> fixer;
        public List<Ability> gunner;
        public List<Ability> guardian;
        public List<Ability> tactic;
    }
}
