# Office 2007 blue
GroupBoxHeader.BackColor = #D6E4F5
GroupBoxHeader.ForeColor = #15428B
ExplorerBarGroupHeader.BackColor = #C4DAF6
ExplorerBarGroupHeader.ForeColor = #15428B
ExplorerBarSelectedGroupHeader.BackColor = #FFE2A0
Tab.BackColor = #D6E4F5
SelectedTab.BackColor = #FFFFFF
