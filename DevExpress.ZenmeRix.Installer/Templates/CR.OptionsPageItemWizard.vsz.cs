VSWIZARD 7.0
Wizard=DevExpress.SolriNex.Wizards.OptionsPageItemWizard
